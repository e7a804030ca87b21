/*
 * Implements a charting user control that shows sampled channel data as stacked chart areas below
 * a splitter bar and paints a scrollable list of packet rows above it, with two movable X/O time
 * markers. InitializeChart builds one layout chart area plus one display area, annotation and
 * series per IDisplaySeries, and ArrangeCharts stacks the visible areas under the splitter.
 * Samples and packets enter through AddDataPoints and AddPacketData into the DataStore, and
 * RefreshView copies the points inside the current X window back out of the store into the series.
 * The static PlotHelper.IsLiveUpdate flag is shared state that decides whether new data moves the
 * window, whether RefreshView rescales Y axes, and how the packet scroll bar follows new rows.
 * Control panel buttons, both scroll bars, mouse handlers and the context menu all end by changing
 * AxisXMinimum/AxisXMaximum and calling RefreshView, and BaseChart_Paint draws the packet list and
 * marker labels on top of the chart.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

using EvsaDex.ChartAreas;
using EvsaDex.ChartSeries;
using EvsaDex.CustomControls;
using EvsaDex.DataPoints;
using EvsaDex.EventArgs;
using EvsaDex.Extensions;

using FensaVio;
using AppFrameWork;
using EvsaDex.Markers;
#endregion

namespace EvsaDex
{
    /// <summary>
    /// The control's state is spread over its own fields, the DataStore instance and the static
    /// PlotHelper.IsLiveUpdate flag, so the same data can look different depending on which mode
    /// the flag was in when a method ran.
    /// </summary>
    public class FensaVio : UserControl
    {
        /// <summary>
        /// Set only through SetChartMode; BaseChart_MouseDown reads it so that a left click zooms
        /// out in ZoomOut mode and starts a drag in Pan mode, while ZoomIn relies on the layout
        /// area's own selection zoom.
        /// </summary>
        public enum ChartMode
        {
            Normal = 0,
            ZoomIn = 1,
            ZoomOut = 2,
            Pan = 3
        }

        /// <summary>
        /// Passed to RefreshView and AddPointsToSeries to choose how points reach a series;
        /// FreshData clears the series and refills it, and it is the default whenever only start
        /// and end are given.
        /// </summary>
        public enum DataAppendType
        {
            AppendEnd = 0,
            AppnendStart = 1,
            FreshData = 2
        }

        /// <summary>
        /// Last mode passed to SetChartMode; mouse down and mouse up read it to pick zooming,
        /// panning and the cursor image.
        /// </summary>
        private ChartMode _chartMode;

        /// <summary>
        /// The layout area is the reference for pixel/value conversion in the paint code, the
        /// marker axis and the getters of the axis properties.
        /// </summary>
        private LayoutChannel _layoutSeries;
        private LayoutChartArea _layoutChartArea;
        /// <summary>
        /// Cached marker annotations; null until first placed and reset to null by ClearAllData,
        /// which DrawMarkerIdentifiers and the annotation handlers check before use.
        /// </summary>
        private XMarker _xMarker;
        private OMarker _oMarker;
        /// <summary>
        /// Area that other areas were merged into by the last MergeSelectedChartAreas call;
        /// UnMergeSelectedChartArea restores its text and colour.
        /// </summary>
        private BaseChartArea _baseChartArea;

        /// <summary>
        /// Gates drawing of marker labels in DrawMarkerIdentifiers; starts true and follows
        /// SetMarkerStatus.
        /// </summary>
        private bool _markerStatus = true;
        private  bool _zoomEnabled;

        /// <summary>
        /// After SetZoomEnabled this flag always holds the negation of _zoomEnabled.
        /// </summary>
        private bool _panEnabled;
        /// <summary>
        /// Areas hidden by merging; their series point at _baseChartArea until
        /// UnMergeSelectedChartArea moves them back and clears the list.
        /// </summary>
        private readonly List<BaseChartArea> _mergedChartAreas = new List<BaseChartArea>();
        
        /// <summary>
        /// Owns the raw samples, packet rows, load states and the MinTime/MaxTime data limits that
        /// most axis and scroll calculations clamp against.
        /// </summary>
        readonly DataStore _dataStore;

        /// <summary>
        /// Keyed by channel number; RefreshView, the marker value lookup and the Y-axis zoom
        /// buttons iterate it, so only channels listed here get points drawn.
        /// </summary>
        Dictionary<int, IDisplaySeries> _displaySeriesData;
        /// <summary>
        /// Filled by InitializeChannelDisplayColors for keys 0 to 39 and read by Resetplot for each
        /// channel it plots.
        /// </summary>
        public Dictionary<int, Color> _channelBackground;
        public Dictionary<int, Color> _channelColor;
        #region Initialization

        /// <summary>
        /// Rebuilds the whole chart, then sets the X range to minimum..maximum with ten intervals.
        /// A null list leaves only the layout area and returns before the axes, the store and the
        /// menu are touched; ClearAllData relies on that and sets the axes itself. Any exception,
        /// including a duplicate ChannelNumber making Dictionary.Add throw part way through, is
        /// only logged and leaves whatever was already built.
        /// </summary>
        public void InitializeChart(List<IDisplaySeries> displaySeries, double minimum, double maximum, bool bClearDatastore=true)
        {
            try
            {
                #region Clear chart areas, series, annotations

                // Areas, series and annotations are cleared together because each display area
                // owns a rectangle annotation and a series named after it.
                BaseChart.ChartAreas.Clear();

                BaseChart.Series.Clear();

                BaseChart.Annotations.Clear();

                #endregion Clear chart areas, series, annotations

                #region Add layout chart area and series

                // The layout area is added first, so it comes first in every later walk over
                // BaseChart.ChartAreas.
                _layoutChartArea = new LayoutChartArea();

                BaseChart.BackColor = Color.Transparent;

                BaseChart.ChartAreas.Add(_layoutChartArea);

                _layoutSeries = new LayoutChannel(_layoutChartArea);

                BaseChart.Series.Add(_layoutSeries);

                // Five placeholder points at x and y 1 to 5 give the layout series content;
                // ClearAllData later adds one more at (10, 6).
                _layoutSeries.Points.AddXY(1, 1);

                _layoutSeries.Points.AddXY(2, 2);

                _layoutSeries.Points.AddXY(3, 3);

                _layoutSeries.Points.AddXY(4, 4);

                _layoutSeries.Points.AddXY(5, 5);

                #endregion Add layout chart area and series

                // With no series the dictionary is still replaced so later loops over it see an
                // empty collection instead of stale channels.
                if (displaySeries == null)
                {
                    _displaySeriesData = new Dictionary<int, IDisplaySeries>();

                    return;
                }

                #region Add chart areas for each series and series

                _displaySeriesData = new Dictionary<int, IDisplaySeries>();

                // Each item yields one display area sized 1 by 1 in percent, which ArrangeCharts
                // resizes right after, plus a series bound to that area by its ChartAreaName.
                foreach (var item in displaySeries)
                {
                    var chartArea = new DisplayChartArea(_layoutChartArea, 1.0f, 1.0f, item.ChartAreaName,item.ChartAreaBackColor);

                    var series = new DisplayChannel(chartArea, item.ChartAreaName, item.Name, item.DisplayColor);

                    // The Y2 axis carries the value labels, formatted with the string from the
                    // series (for example GetLabelFormat's "{0.0}V").
                    chartArea.AxisY2.LabelStyle.Format = item.YAxisLabelStyleFormat;

                    BaseChart.ChartAreas.Add(chartArea);

                    // The area's rectangle annotation is the handle the user selects, drags,
                    // merges and reads channel names from.
                    BaseChart.Annotations.Add(chartArea.RectangleAnnotation);

                    BaseChart.Series.Add(series);

                    // Keyed by ChannelNumber so AddPointsToSeries and the marker code can find the
                    // series again from a channel number.
                    _displaySeriesData.Add(item.ChannelNumber, item);
                }

                // Laid out before the axis values are set so the new areas already have their
                // final heights.
                ArrangeCharts();
                #endregion Add chart areas for each series and series

                #region Save plot - default values
                string strFilename = "PlotCapture_" + DateTime.Now.Month.ToString("d2") + DateTime.Now.Day.ToString("d2") + DateTime.Now.Year + DateTime.Now.Hour + DateTime.Now.Minute + DateTime.Now.Second;
                #endregion Save plot - default values
                            
                AxisXMinimum = minimum;
                AxisXMaximum = maximum;

                // Ten equal intervals across the window; for example minimum 0 and maximum 25 give
                // an interval of 2.5.
                AxisXInteval = (maximum - minimum) / 10;
                // Resetplot passes false so a trace just loaded into the store is not wiped while
                // the chart is rebuilt for it.
                if (bClearDatastore) _dataStore.ClearAllData();


                // Rebuilds the channel entries of the context menu and restores the marker item
                // checks from saved settings.
                if (displaySeries != null)
                    UpdateContextMenu();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Information,
                                                                                                 "PLOT::Initialize Control Exception ::" + ex.ToString());
            }

        }

        /// <summary>
        /// Divides the space below the splitter equally among the visible display areas, then
        /// stacks them top to bottom and deselects every annotation. For example a splitter Top of
        /// 194 on a 432 pixel chart gives 0.449, so with two visible areas each gets (100 - (44.9 +
        /// 8)) / 2 = 23.55 percent.
        /// </summary>
        public void ArrangeCharts()
        {
            // Recomputed from the current pixel positions so the split stays right after the chart
            // has been resized.
            splitterBar.HeightPercentage = (float)splitterBar.Top / (float)BaseChart.Height;
            
            int enabledCharts = GetEnabledCharts();

            // With nothing visible the method stops here, so the deselection and layout-annotation
            // hiding at the end are skipped too.
            if (enabledCharts == 0)
            {
                 return;
            }

            // All values are chart percentages; 8 percent of the height is left unassigned in
            // addition to the space above the splitter.
            float heightForEachChart = 100f - ((splitterBar.HeightPercentage.Value * 100f) + 8f);

            heightForEachChart = heightForEachChart / enabledCharts;
            foreach (ChartArea chartArea in BaseChart.ChartAreas)
            {
                var curChartArea = (BaseChartArea)chartArea;

                // Hidden areas and the area named "BG" keep their current height.
                if (!curChartArea.Visible || curChartArea.Name == "BG")
                {
                    continue;
                }

                curChartArea.Position.Height = heightForEachChart;
            }

            // The first area starts at the splitter line, expressed as a percentage of the chart
            // height.
            var top = splitterBar.HeightPercentage.Value * 100f;

            foreach (ChartArea chartArea in BaseChart.ChartAreas)
            {
                BaseChartArea curChartArea = (BaseChartArea)chartArea;

                // The layout area keeps its own position; only display areas are stacked.
                if (curChartArea.IsLayoutChart())
                {
                    continue;
                }

                top = PlaceChartArea(top, curChartArea);
            }

            // Deselecting every annotation after a relayout means the control panel's move, expand
            // and zoom actions apply to nothing until the user selects again.
            foreach (Annotation annotation in BaseChart.Annotations)
            {
                annotation.IsSelected = false;
            }

            _layoutChartArea.RectangleAnnotation.Visible = false;
            _layoutChartArea.RectangleAnnotation.Text = "";
        }

        /// <summary>
        /// Places one area at top + 1 and centres its annotation on it, returning the next free
        /// top. For example top 44.9 and height 23.55 give Y 45.9, annotation Y 44.9 + 11.775 - 3.5
        /// = 53.175 and a return of 68.45. A hidden area only hides its annotation and returns top
        /// unchanged, so it takes no space.
        /// </summary>
        private float PlaceChartArea(float top, BaseChartArea chartArea)
        {
            if (chartArea.Visible)
            {
                chartArea.Position.Y = top + 1f;

                chartArea.RectangleAnnotation.Y =  top + chartArea.Position.Height / 2f - 3.5;

                top += chartArea.Position.Height;

                chartArea.RectangleAnnotation.Visible = true;
            }
            else
            {
                chartArea.RectangleAnnotation.Visible = false;
            }

            return top;
        }

        /// <summary>
        /// Counts visible areas other than the layout area; ArrangeCharts divides by this count, so
        /// zero has to be caught there.
        /// </summary>
        private int GetEnabledCharts()
        {
            int count = 0;

            foreach (ChartArea chartArea in BaseChart.ChartAreas)
            {
                var curChartArea = (BaseChartArea)chartArea;

                if (!curChartArea.Visible || curChartArea.IsLayoutChart())
                {
                    continue;
                }

                count++;
            }

            return count;
        }

        /// <summary>
        /// Connects every control panel event to its handler; the constructor calls it once, and a
        /// second call would subscribe each handler twice.
        /// </summary>
        private void AddControlPanelEventHandlers()
        {
            ChartControlPanel.MoveChartAreaUpEvent += ChartControlPanel_MoveChartAreaUpEvent;

            ChartControlPanel.MoveChartAreaDownEvent += ChartControlPanel_MoveChartAreaDownEvent;

            ChartControlPanel.ExpandChartAreaEvent += ChartControlPanel_ExpandChartAreaEvent;

            ChartControlPanel.ReduceChartAreaEvent += ChartControlPanel_ReduceChartAreaEvent;

            ChartControlPanel.FitChartAreaEvent += ChartControlPanel_FitChartAreaEvent;

            ChartControlPanel.ZoomInButtonPressed += ChartControlPanel_ZoomInButtonPressed;

            ChartControlPanel.ZoomOutButtonPressed += ChartControlPanel_ZoomOutButtonPressed;

            ChartControlPanel.PanButtonPressed += ChartControlPanel_PanButtonPressed;

            ChartControlPanel.NoneButtonPressed += ChartControlPanel_NoneButtonPressed;

            ChartControlPanel.LiveUpdateCheckedChangedEvent += ChartControlPanel_LiveUpdateCheckedChangedEvent;

            ChartControlPanel.MarkerStatusChangedEvent += ChartControlPanel_MarkerStatusChangedEvent;

            ChartControlPanel.MergeChartAreaEvent += ChartControlPanel_MergeChartAreaEvent;

            ChartControlPanel.UnmergeChartAreaEvent += ChartControlPanel_UnmergeChartAreaEvent;
			
            ChartControlPanel.SaveTraceEvent += ChartControlPanel_SaveTraceClickEvent;
            ChartControlPanel.LoadTraceEvent += ChartControlPanel_LoadTraceClickEvent;
            ChartControlPanel.PlayEvent += ChartControlPanel_StartCaptureEvent;

            ChartControlPanel.HorizontalZoominButtonPressed += ChartControlPanel_HorizontalZoominButtonPressed;
            ChartControlPanel.HorizontalZoomOutButtonPressed += ChartControlPanel_HorizontalZoomOutButtonPressed;
        }

        /// <summary>
        /// Resumes live updating, makes sure at least the default channels 0 and 3 are listed in
        /// measurementchannels (both for a null and for an empty dictionary), then resets the chart
        /// and store through ClearAllData.
        /// </summary>
        private void ChartControlPanel_StartCaptureEvent(object sender, System.EventArgs e)
        {
            /* Initialize the plot control with default measuremnt channlels */
            PlotHelper.IsLiveUpdate = true;
            if (measurementchannels == null)
            {
                measurementchannels = new Dictionary<int, int>();
                measurementchannels.Add(0, 0);
                measurementchannels.Add(3, 3);
            }
            else if (measurementchannels.Count <= 0)
            {
                measurementchannels = new Dictionary<int, int>();
                measurementchannels.Add(0, 0);
                measurementchannels.Add(3, 3);
            }
            /* -----Initialize plot control with default measurement channels*/
            ClearAllData();

        }
        /// <summary>
        /// Asks for a trace file name and saves the store under it. SaveFileDialog needs a
        /// single-threaded apartment, so it runs on its own STA thread and Join blocks the caller
        /// until the dialog closes, which keeps the captured locals valid for the code after it.
        /// </summary>
        private void ChartControlPanel_SaveTraceClickEvent(object sender, System.EventArgs e)
        {
            PlotHelper.IsLiveUpdate = false;
            string selectedPath = "";
            string strdir = "";
            // The lambda writes selectedPath and strdir, which the caller reads only after Join
            // returns.
            Thread SAVECHROMATHREAD = new Thread(() =>
            {
                SaveFileDialog CHROMASAVEWFILEDLG = new SaveFileDialog();

                CHROMASAVEWFILEDLG.CreatePrompt = true;
                CHROMASAVEWFILEDLG.DefaultExt = ".grltrace";
                CHROMASAVEWFILEDLG.InitialDirectory = @"C:\BRIVATRA";
                CHROMASAVEWFILEDLG.OverwritePrompt = false;
                CHROMASAVEWFILEDLG.Title = "Select Save trace";
                // The default file name is built from the local date, time and milliseconds with
                // separators replaced by underscores so it forms a valid file name.
                string filetime = DateTime.Now.ToShortDateString() + "_" + DateTime.Now.ToShortTimeString() + "_" + DateTime.Now.Millisecond;
                filetime = filetime.Replace(':', '_').Replace("/", "_").Replace(",", "").Replace(" ", "_") + "_PD_Trace" + " .grltrace";
                CHROMASAVEWFILEDLG.FileName = filetime;
                CHROMASAVEWFILEDLG.AddExtension = true;
                CHROMASAVEWFILEDLG.RestoreDirectory = true;
                CHROMASAVEWFILEDLG.Filter = "Trace files (*.grltrace)|*.grltrace";
                CHROMASAVEWFILEDLG.FilterIndex = 1;
                if (CHROMASAVEWFILEDLG.ShowDialog() == DialogResult.OK)
                {
                    selectedPath = CHROMASAVEWFILEDLG.FileName;
                    strdir = Path.GetDirectoryName(selectedPath);
                    string extension = Path.GetExtension(CHROMASAVEWFILEDLG.FileName);
                    int index = 0;
                    // Strips extensions one at a time and, through GetFileNameWithoutExtension,
                    // the directory too, for at most six passes. For example
                    // "C:\t\log.v1.grltrace" becomes "log.v1", then "log", then stops when
                    // GetExtension returns "", leaving strdir "C:\t".
                    while (extension != null)
                    {
                        extension = Path.GetExtension(selectedPath);
                        if (extension != "")
                            selectedPath = Path.GetFileNameWithoutExtension(selectedPath);
                        else
                            break;
                        index++;
                        if (index > 5)
                            break;
                    }

                }
            });

            SAVECHROMATHREAD.SetApartmentState(ApartmentState.STA);
            SAVECHROMATHREAD.Start();
            SAVECHROMATHREAD.Join();

            // selectedPath is still "" only when the dialog was not confirmed.
            if (selectedPath == "")
            {
                // A cancelled dialog saves nothing; live update resumes as after a save.
                PlotHelper.IsLiveUpdate = true;
                return;
            }
            // The bare name gets the trace extension back before it is passed to the store
            // together with the directory.
            selectedPath += ".grltrace";
            // A path without a directory part falls back to a fixed default directory.
            if (strdir == "")
            {
                strdir = @"C:\BRIVATRA";
            }

            // This check passes for every path reaching it, since the extension was appended just
            // above.
            if (Path.GetExtension(selectedPath) == ".grltrace")
            {
                var strFileName = selectedPath;
                _dataStore.SaveTrace(strdir, selectedPath);
                // Live update is turned back on after the save, as after a cancelled dialog.
                PlotHelper.IsLiveUpdate = true;
            }

        }
        /// <summary>
        /// Loads a trace chosen in an open dialog, rebuilds the chart for the channels stored in it
        /// and shows the full time range. The control panel reset and Normal mode are applied even
        /// when the dialog is cancelled; the load itself happens only if the chosen file exists,
        /// which matters because CheckFileExists is off and a typed name is accepted.
        /// </summary>
        private void ChartControlPanel_LoadTraceClickEvent(object sender, System.EventArgs e)
        {
            String files = "";
            PlotHelper.IsLiveUpdate = false;

            String strFileLoad = "";
            // The start folder comes from the host's property bag, with a fixed default when that
            // value is empty.
            String pdmessagefilelocation = FWAppObj.FWHost.PropertyBag.GetValue("PLOT_SAVE_LOCATION");
            if (pdmessagefilelocation == "")
                pdmessagefilelocation = @"C:\BRIVATRA";
            OpenFileDialog OpenFileDlg = new OpenFileDialog();
            OpenFileDlg.Title = "Open Trace File";
            OpenFileDlg.RestoreDirectory = false;
            OpenFileDlg.Multiselect = false;
            OpenFileDlg.Filter = "BRIVATRA Trace Files (*.grltrace)|*.grltrace";
            OpenFileDlg.InitialDirectory = pdmessagefilelocation;
            OpenFileDlg.CheckFileExists = false;
            OpenFileDlg.DefaultExt = ".grltrace";
            if (OpenFileDlg.ShowDialog() == DialogResult.OK)
            {
                strFileLoad = OpenFileDlg.FileName;
            }

            Cursor = Cursors.WaitCursor;

            // The control panel and chart mode are reset before loading so no zoom or pan mode
            // carries over to the new data.
            ChartControlPanel.InitializeControls();
            SetChartMode(ChartMode.Normal);

            string strFile = strFileLoad;
            if (File.Exists(strFile))
            {

                bool isfullPd = false;
                // Reset before the load; when the trace does not hold the full packet list,
                // msgfinalIndex is what sets the packet row count below.
                msgfinalIndex = 0;
                _dataStore.LoadTrace(strFile, out files, out isfullPd);
                if (FilelocationDisp != null)
                    FilelocationDisp(sender, strFileLoad + " {" + files + "}");
                // Rebuilds series and areas for the channels in the loaded data without clearing
                // the store.
                Resetplot(_dataStore.GetChannelData);
                AxisXMinimum = _dataStore.MinTime;
                AxisXMaximum = _dataStore.MaxTime;
                // Live update is on only for the RefreshView call so that AddPointsToSeries fits
                // each channel's Y2 axis to the loaded values; it is switched off again afterwards
                // so incoming data does not move the view.
                PlotHelper.IsLiveUpdate = true;
                // The row count used for the packet scroll bar is the stored packet count for a
                // full trace, otherwise msgfinalIndex.
                _lCCLinepktInd = isfullPd ? _dataStore.PacketData.Count : msgfinalIndex;
                RefreshView(AxisXMinimum, AxisXMaximum);
                scrollBar.Value = 0;
                BaseChart.Invalidate();
                PlotHelper.IsLiveUpdate = false;
            }
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Applies to every area whose rectangle annotation is selected; with nothing selected the
        /// handler does nothing.
        /// </summary>
        private void ChartControlPanel_MoveChartAreaDownEvent(object sender, System.EventArgs e)
        {
            foreach (ChartArea chartArea in BaseChart.ChartAreas)
            {
                var curChartArea = (BaseChartArea)chartArea;

                if (!curChartArea.RectangleAnnotation.IsSelected)
                {
                    continue;
                }

                curChartArea.MoveChartPositionUp();
            }
        }

        private void ChartControlPanel_MoveChartAreaUpEvent(object sender, System.EventArgs e)
        {
            foreach (ChartArea chartArea in BaseChart.ChartAreas)
            {
                var curChartArea = (BaseChartArea)chartArea;

                if (!curChartArea.RectangleAnnotation.IsSelected)
                {
                    continue;
                }

                curChartArea.MoveChartPositionDown();
            }
        }

        /// <summary>
        /// Shrinks each area whose annotation is selected; unselected areas are untouched.
        /// </summary>
        private void ChartControlPanel_ReduceChartAreaEvent(object sender, System.EventArgs e)
        {
            foreach (ChartArea chartArea in BaseChart.ChartAreas)
            {
                var curChartArea = (BaseChartArea)chartArea;

                if (!curChartArea.RectangleAnnotation.IsSelected)
                {
                    continue;
                }

                curChartArea.ReduceChartArea();
            }
        }

        /// <summary>
        /// Enlarges each area whose annotation is selected, the counterpart of the reduce handler
        /// above.
        /// </summary>
        private void ChartControlPanel_ExpandChartAreaEvent(object sender, System.EventArgs e)
        {
            foreach (ChartArea chartArea in BaseChart.ChartAreas)
            {
                var curChartArea = (BaseChartArea)chartArea;

                if (!curChartArea.RectangleAnnotation.IsSelected)
                {
                    continue;
                }

                curChartArea.ExpandChartArea();
            }
        }

        /// <summary>
        /// Relays out the areas and shows the whole stored time range. Live update is forced on for
        /// the refresh so Y2 axes are refitted, then restored to its previous value.
        /// </summary>
        private void ChartControlPanel_FitChartAreaEvent(object sender, System.EventArgs e)
        {
            var isLiveUpdate = PlotHelper.IsLiveUpdate;
            ArrangeCharts();

            AxisXMinimum = _dataStore.MinTime;

            AxisXMaximum = _dataStore.MaxTime;
            PlotHelper.IsLiveUpdate = true;
            RefreshView(AxisXMinimum, AxisXMaximum);
            PlotHelper.IsLiveUpdate = isLiveUpdate;

        }

        /// <summary>
        /// Switches to Pan; the drag itself is handled in the mouse down, move and up handlers.
        /// </summary>
        private void ChartControlPanel_PanButtonPressed(object sender, System.EventArgs e)
        {
            SetChartMode(ChartMode.Pan);
        }

        /// <summary>
        /// Outside live update the shared ZoomOut is used. In live update the left edge is halved
        /// and the right edge grown by 4 percent; for example 10..20 becomes 5..20.8, giving a
        /// scale of 15.8, and the axis interval is set to that whole width.
        /// </summary>
        private void ChartControlPanel_ZoomOutButtonPressed(object sender, System.EventArgs e)
        {
            if (!PlotHelper.IsLiveUpdate)
            {
                SetChartMode(ChartMode.ZoomOut);
                ZoomOut();
            }
            else
            {
                SetChartMode(ChartMode.ZoomOut);
                var tempXAxisMin = AxisXMinimum;

                var tempXAxisMax = AxisXMaximum;

                tempXAxisMin = tempXAxisMin - tempXAxisMin * 0.5;

                // The left edge never goes below zero.
                if (tempXAxisMin <= 0.0d)
                    tempXAxisMin = 0;

                tempXAxisMax = tempXAxisMax + tempXAxisMax * 0.04;



                var scale = tempXAxisMax - tempXAxisMin;

                SetScaleSize(scale);

                AxisXMinimum = tempXAxisMin;

                AxisXMaximum = tempXAxisMax;

                AxisXInteval = scale;
                RefreshView(tempXAxisMin, tempXAxisMax);
            }
        }

        /// <summary>
        /// Only sets the mode; the zoom itself comes from the layout area's selection handled in
        /// BaseChart_SelectionRangeChanged.
        /// </summary>
        private void ChartControlPanel_ZoomInButtonPressed(object sender, System.EventArgs e)
        {
            SetChartMode(ChartMode.ZoomIn);
        }

        private void ChartControlPanel_NoneButtonPressed(object sender, System.EventArgs e)
        {
            SetChartMode(ChartMode.Normal);
        }

        /// <summary>
        /// Stores the mode, sets the chart cursor and enables selection zoom on the layout area
        /// only for ZoomIn. A custom cursor is loaded from resources only while the matching panel
        /// button is checked, otherwise the default cursor is used.
        /// </summary>
        public void SetChartMode(ChartMode chartMode)
        {
            _chartMode = chartMode;

            switch (chartMode)
            {
                case ChartMode.ZoomIn:

                    BaseChart.Cursor = ChartControlPanel.ZoomInButtonChecked? LoadCursorFromResource("ZoomIn"):Cursors.Default;

                    // Only the layout area is changed here; SetZoomEnabled on this control, which
                    // also locks annotation movement, is a separate method.
                    _layoutChartArea.SetZoomEnabled(true);

                    break;
                case ChartMode.ZoomOut:

                    BaseChart.Cursor = ChartControlPanel.ZoomOutButtonChecked? LoadCursorFromResource("ZoomOut"):Cursors.Default;

                    _layoutChartArea.SetZoomEnabled(false);

                    break;
                case ChartMode.Pan:

                    BaseChart.Cursor = ChartControlPanel.PanButtonChecked? LoadCursorFromResource("Pan") : Cursors.Default;

                    _layoutChartArea.SetZoomEnabled(false);

                    break;
                case ChartMode.Normal:

                    BaseChart.Cursor = Cursors.Default;

                    _layoutChartArea.SetZoomEnabled(false);

                    break;
            }
        }

        /// <summary>
        /// The panel checkbox drives the shared flag, which affects AddDataPoints, AddPacketData,
        /// RefreshView and the scroll handlers.
        /// </summary>
        private void ChartControlPanel_LiveUpdateCheckedChangedEvent(object sender, System.EventArgs e)
        {
            PlotHelper.IsLiveUpdate = ChartControlPanel.LiveUpdateEnabled;
        }

        /// <summary>
        /// Turning markers on places both markers automatically at 20 and 80 percent of the X axis
        /// before making them visible; turning them off only hides them and disables the menu
        /// items.
        /// </summary>
        private void ChartControlPanel_MarkerStatusChangedEvent(object sender, System.EventArgs e)
        {
            if(ChartControlPanel.MarkerEnabled)
            {
                UpdateXMarker(true);

                UpdateOMarker(true);
            }

            SetMarkerStatus(ChartControlPanel.MarkerEnabled);
        }
        /// <summary>
        /// Places a marker at an explicit time; index 1 moves X, index 2 moves O, and any other
        /// index is ignored.
        /// </summary>
        public void UpdatedCustomeMarkerposition(int iMarkerIndex, double dCustomTimestamp)
        {
            if (iMarkerIndex == (int)MarkerType.X)
                UpdateXMarker(false, dCustomTimestamp);
            if (iMarkerIndex == (int)MarkerType.O)
                UpdateOMarker(false, dCustomTimestamp);
        }

        private void ChartControlPanel_UnmergeChartAreaEvent(object sender, System.EventArgs e)
        {
            UnMergeSelectedChartArea();
        }

        private void ChartControlPanel_MergeChartAreaEvent(object sender, System.EventArgs e)
        {
            MergeSelectedChartAreas();
        }

        /// <summary>
        /// Widens the Y2 range of each selected channel area by a step chosen from the current
        /// span: 1 for a span of 2 or more, 0.1 for 0.2 up to 2, and no change below 0.2. For
        /// example 0..5 becomes -1..6, and the new limits are also recorded per channel through
        /// SetY2AxisMinMax.
        /// </summary>
        private void ChartControlPanel_HorizontalZoomOutButtonPressed(object sender, System.EventArgs e)
        {
            foreach (var item in _displaySeriesData)
            {
                // Areas are found by the series Name, which Resetplot sets equal to the area name.
                var displayChartArea = BaseChart.ChartAreas.FindByName(_displaySeriesData[item.Key].Name) as BaseChartArea;

                if(displayChartArea !=null)
                {
                    if(!displayChartArea.RectangleAnnotation.IsSelected)
                    {
                        continue;
                    }
                    double increment = 1;
                    var scale = Math.Abs(displayChartArea.AxisY2.Minimum - displayChartArea.AxisY2.Maximum);
                    if (scale < 0.2)
                        increment = 0;
                    else if (scale < 2.0)
                        increment = 0.1;

                    var minValue = displayChartArea.AxisY2.Minimum - increment;

                    var maxValue = displayChartArea.AxisY2.Maximum + increment;

                    // Maximum is set before Minimum, and the same values are then handed to
                    // SetY2AxisMinMax for the channel.
                    displayChartArea.AxisY2.Maximum = maxValue;

                    displayChartArea.AxisY2.Minimum = minValue;

                    displayChartArea.SetY2AxisMinMax(item.Key, minValue, maxValue);
                }      
            }
        }

        /// <summary>
        /// Narrows the Y2 range of each selected channel area with the same span-based step as the
        /// widening handler. For example 0..5 becomes 1..4 and 0..1.5 becomes 0.1..1.4; a span
        /// below 0.2 is left as it is.
        /// </summary>
        private void ChartControlPanel_HorizontalZoominButtonPressed(object sender, System.EventArgs e)
        {
            foreach (var item in _displaySeriesData)
            {
                var displayChartArea = BaseChart.ChartAreas.FindByName(_displaySeriesData[item.Key].Name) as BaseChartArea;

                if (displayChartArea != null)
                {
                    if (!displayChartArea.RectangleAnnotation.IsSelected)
                    {
                        continue;
                    }

                    double increment = 1;
                    var scale = Math.Abs(displayChartArea.AxisY2.Minimum - displayChartArea.AxisY2.Maximum);
                    if (scale < 0.2)
                        increment = 0;
                    else if (scale < 2.0)
                        increment = 0.1;

                    var minValue = displayChartArea.AxisY2.Minimum + increment;

                    var maxValue = displayChartArea.AxisY2.Maximum - increment;

                    // The lower limit is kept at zero or above.
                    if (minValue < 0)
                        minValue = 0;

                    displayChartArea.AxisY2.Maximum = maxValue;

                    displayChartArea.AxisY2.Minimum = minValue;

                    displayChartArea.SetY2AxisMinMax(item.Key, minValue, maxValue);
                }
            }
        }

        /// <summary>
        /// Reads a cursor from a byte[] resource through a MemoryStream; the stream is disposed
        /// once the Cursor object has been constructed from it.
        /// </summary>
        private System.Windows.Forms.Cursor LoadCursorFromResource(string resourceName)
        {
            byte[] curResBytes = Properties.Resources.ResourceManager.GetObject(resourceName) as byte[];

            using (MemoryStream curResStream = new MemoryStream(curResBytes))
            {
                return new System.Windows.Forms.Cursor(curResStream);
            }
        }
        #endregion

        #region Drawing Methods

        /// <summary>
        /// Pixel sizes shared by the packet list painting, the click handler and the scroll bar
        /// layout.
        /// </summary>
        public static int HeaderHeight = 25;

        public static int PacketBehindTimeColumnLength = 30;

        public static int PacketBeyondTimeColumnLength = 30;

        /// <summary>
        /// Row height in pixels; BaseChart_MouseClick divides the click Y by it to find the row.
        /// </summary>
        public static int HeightOfRow = 28;

        /// <summary>
        /// Pixel width of the timestamp column: the layout area's inner plot left edge, taken as a
        /// percentage of BaseChart.Width, minus the 30 pixel "behind" column. For example a width
        /// of 777 and X of 10 percent give 78 - 30 = 48.
        /// </summary>
        private int TimeStampColumnLength
        {
            get { return Convert.ToInt32((BaseChart.Width * (_layoutChartArea.InnerPlotPosition.X / 100f))) - PacketBehindTimeColumnLength; }
        }

        private int TotalWidthOfTimeStampColumn
        {
            get { return TimeStampColumnLength; }
        }

        /// <summary>
        /// Ends exactly where the plot area starts, so the "behind" column sits just left of the
        /// plot.
        /// </summary>
        private int TotalWidthOfPacketBehindTimeLineColumn
        {
            get { return TotalWidthOfTimeStampColumn + PacketBehindTimeColumnLength; }
        }

        /// <summary>
        /// Right edge of the description column in pixels: inner plot width plus both left columns.
        /// For example 80 percent of 777 is 622, plus 48 and 30, gives 700.
        /// </summary>
        private int TotalWidthOfDescriptionColumn
        {
            get { return Convert.ToInt32(BaseChart.Width * (_layoutChartArea.InnerPlotPosition.Width / 100f)) + TimeStampColumnLength + PacketBehindTimeColumnLength; }
        }

        /// <summary>
        /// Splitter Top rounded down to a whole number of rows. For example Top 194 gives 194 / 28
        /// = 6 in integer division, so the method returns 6 * 28 = 168.
        /// </summary>
        private int TopPacketListHeight
        {
            get
            {
                var top = splitterBar.Top;
                var remainder = Convert.ToInt32(top / HeightOfRow);
                var quotient = top - (remainder * HeightOfRow);

                var val = top - quotient;
                return Convert.ToInt32(val);
            }
        }

        /// <summary>
        /// Rows that fit below the header; with a list height of 168 this is (168 - 25 - 2) / 28 =
        /// 5.
        /// </summary>
        private int TotalRows
        {
            get
            {
                return (TopPacketListHeight - HeaderHeight - 2) / HeightOfRow;
            }
        }

        /// <summary>
        /// The four header cells are laid out left to right, each starting at the previous cell's
        /// Right.
        /// </summary>
        private Rectangle FirstHeaderRect
        {
            get { return new Rectangle(1, 1, TotalWidthOfTimeStampColumn, HeaderHeight); }
        }

        private Rectangle SecondHeaderRect
        {
            get { return new Rectangle(FirstHeaderRect.Right, 1, PacketBehindTimeColumnLength, HeaderHeight); }
        }

        private Rectangle ThirdHeaderRect
        {
            get { return new Rectangle(SecondHeaderRect.Right, 1, (this.Width - 30), HeaderHeight); }
        }

        private Rectangle FourthHeaderRect
        {
            get { return new Rectangle(ThirdHeaderRect.Right, 1, PacketBeyondTimeColumnLength, HeaderHeight); }
        }

        /// <summary>
        /// Paints the header bar, the column separators, one line under each row, the clicked row
        /// highlight and the header icons and labels. Exceptions are logged so a paint failure does
        /// not propagate out of the Paint handler.
        /// </summary>
        private void DrawBackground(Graphics g)
        {
            try
            {
                var headerRect = new Rectangle(0, 0, this.Width, HeaderHeight);

                using (Pen curPen = new Pen(Color.FromArgb(75, 75, 75)))
                {
                    g.DrawRectangle(curPen, headerRect);
                }

                // The header is outlined first and then filled with a vertical gradient.
                using (Brush curBrush = new LinearGradientBrush(headerRect, Color.FromArgb(202, 0, 0), Color.FromArgb(190, 0, 0), LinearGradientMode.Vertical))
                {
                    g.FillRectangle(curBrush, headerRect);
                }

                // A translucent white gradient over a rounded-top path from the
                // CreateTopRoundRectangle extension gives the header a gloss.
                using (GraphicsPath gp = headerRect.CreateTopRoundRectangle(2))
                {
                    using (LinearGradientBrush lgb = new LinearGradientBrush(headerRect,
                                                                          Color.FromArgb(50, Color.White),
                                                                          Color.FromArgb(12, Color.White),
                                                                          LinearGradientMode.Vertical))
                    {
                        g.FillPath(lgb, gp);
                    }
                }

                // Three vertical separators run from the header to the bottom of the list: after
                // the timestamp column, at the right edge of the description column, and one
                // "beyond" column width further right.
                using (Pen curPen = new Pen(Color.FromArgb(99, Color.FromArgb(115, 115, 115)), 1.0f))
                {
                    g.DrawLine(curPen,
                               new Point(TotalWidthOfTimeStampColumn, HeaderHeight),
                               new Point(TotalWidthOfTimeStampColumn, TopPacketListHeight));

                    g.DrawLine(curPen,
                               new Point(TotalWidthOfDescriptionColumn, HeaderHeight),
                               new Point(TotalWidthOfDescriptionColumn, TopPacketListHeight));

                    g.DrawLine(curPen,
                               new Point(TotalWidthOfDescriptionColumn + PacketBeyondTimeColumnLength, HeaderHeight),
                               new Point(TotalWidthOfDescriptionColumn + PacketBeyondTimeColumnLength, TopPacketListHeight));
                }

                // Row i's bottom line lies at 25 + i * 28 + 28 + 1, for example 54 for the first
                // row.
                for (int i = 0; i < TotalRows; i++)
                {
                   

                    var top = HeaderHeight + (i * HeightOfRow) + HeightOfRow + 1;
                    using (Pen curPen = new Pen(Color.FromArgb(99, Color.FromArgb(75, 75, 75))))
                    {
                        g.DrawLine(curPen, new Point(1, top), new Point(this.Width - 1, top));
                    }

                    // ipackclickInd comes from BaseChart_MouseClick as click Y divided by 28; row
                    // ipackclickInd - 1 is highlighted, so a click at Y 60 gives 2 and highlights
                    // row 1, which spans about 54 to 82. The initial -1 and a header click giving
                    // 0 highlight nothing.
                    if (ipackclickInd > 0)
                    {
                        if (i == ipackclickInd - 1)
                        {
                            int Top = HeaderHeight + (i * HeightOfRow) + 1;
                            Rectangle rect = new Rectangle(0, Top + 1, this.Width - 1, HeightOfRow - 2);
                            using (Brush curBrush = new LinearGradientBrush(rect, Color.FromArgb(0, 0, 153), Color.FromArgb(0, 0, 153), LinearGradientMode.Vertical))
                            {
                                g.FillRectangle(curBrush, rect);
                            }
                        }
                    }
                }

                using (Font fontHeader = new Font("Agency FB", 12.0f, FontStyle.Regular))
                {
                    using (StringFormat stringFormat = new StringFormat())
                    {
                        stringFormat.Alignment = StringAlignment.Near;
                        stringFormat.LineAlignment = StringAlignment.Center;
                        using (Brush curBrush = new SolidBrush(Color.White))
                        {
                            // Header labels: an icon and "TimeStamp" in the first cell, an icon
                            // and "Description" in the third, and "<" and ">" over the behind and
                            // beyond columns.
                            g.DrawImage(Properties.Resources.timestamp,
                                        new Rectangle(FirstHeaderRect.Left + 2,
                                                      FirstHeaderRect.Top + 2,
                                                      22,
                                                      22));

                            TextRenderer.DrawText(g,
                                  "TimeStamp",
                                  fontHeader,
                                  new Rectangle(FirstHeaderRect.Left+22, FirstHeaderRect.Top, FirstHeaderRect.Width-20, HeaderHeight),
                                  Color.White,
                                  Color.Transparent,
                                  TextFormatFlags.EndEllipsis |
                                  TextFormatFlags.SingleLine |
                                  TextFormatFlags.VerticalCenter);

                            stringFormat.Alignment = StringAlignment.Center;

                            stringFormat.Alignment = StringAlignment.Near;

                            g.DrawImage(Properties.Resources.data,
                                        new Rectangle(ThirdHeaderRect.Left + 2, ThirdHeaderRect.Top + 2, 22, 22));

                            g.DrawString("Description",
                                         fontHeader,
                                         curBrush,
                                         new Rectangle(ThirdHeaderRect.Left + 25, ThirdHeaderRect.Top, ThirdHeaderRect.Width - 20, ThirdHeaderRect.Height),
                                         stringFormat);

                            stringFormat.Alignment = StringAlignment.Center;

                            TextRenderer.DrawText(
                                g,
                                "<",
                                fontHeader,
                                new Rectangle(TimeStampColumnLength,
                                              SecondHeaderRect.Top,
                                              PacketBehindTimeColumnLength,
                                              HeightOfRow),
                                Color.White,
                                Color.Transparent,
                                TextFormatFlags.EndEllipsis |
                                TextFormatFlags.HorizontalCenter |
                                TextFormatFlags.SingleLine |
                                TextFormatFlags.VerticalCenter);

                            TextRenderer.DrawText(
                                g,
                                ">",
                                fontHeader,
                                new Rectangle(FourthHeaderRect.Left,
                                              FourthHeaderRect.Top,
                                              PacketBeyondTimeColumnLength,
                                              HeightOfRow),
                                Color.White,
                                Color.Transparent,
                                TextFormatFlags.EndEllipsis |
                                TextFormatFlags.HorizontalCenter |
                                TextFormatFlags.SingleLine |
                                TextFormatFlags.VerticalCenter);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Information,
                                                    "PLOT:: DrawBackground ::" + ex.ToString());
            }
        }

        /// <summary>
        /// Draws one packet per visible row starting at the packet key given by the row scroll
        /// bar's value; keys missing from PacketData leave blank rows. Each packet is placed by its
        /// time against the visible X window: before it, the icon goes in the behind column with
        /// the text left aligned; inside it, the icon sits at the packet's X pixel; after it, the
        /// icon goes in the beyond column with the text right aligned.
        /// </summary>
        private void DrawRows(Graphics g)
        {
            try
            {
                if (scrollBar == null)
                    return;
                // Row i shows the packet whose key is scroll value + i, so a value of 40 shows
                // keys 40 to 44 when five rows fit.
                var start = Convert.ToInt32(scrollBar.Value);

                for (int i = 0; i < TotalRows; i++)
                {
                     int m = i + start;

                    if (!_dataStore.PacketData.ContainsKey(m))
                    {
                        continue;
                    }

                    if (_dataStore.PacketData.ContainsKey(m))
                    {
                        var curEventInfo = _dataStore.PacketData[m];
                        var top = HeaderHeight + (i * HeightOfRow);

                        using (var font = new Font("Calibri", 10.1f, FontStyle.Regular))
                        {
                            // StopTick is scaled by 10^-8 to give seconds; for example 250,000,000
                            // ticks become 2.5 s.
                            var elapsedTimeInSeconds = (curEventInfo.StopTick) * (Math.Pow(10, -8));
                            var fromTestSystem = curEventInfo.IsTesterPkt;
                            // Each line reads a direction tag chosen by IsTesterPkt, then SOP
                            // type, packet type and description, separated by " : ".
                            var textToDraw = string.Format("{0} : {1} : {2} : {3}"
                                                          , fromTestSystem ? "T -->" : "<-- D"
                                                          , curEventInfo.SOPType
                                                          , curEventInfo.PktType
                                                          , curEventInfo.Description);
                            DrawTimeStampText(ref g, font, elapsedTimeInSeconds, top);

                            var txtColor = Color.LightGray;

                            var bkColor = Color.Transparent;

                            // Rows from channel 2 are drawn in black on light pink so they stand
                            // apart from the other rows.
                            if(curEventInfo.Channel == 2)
                            {
                                txtColor = Color.Black;

                                bkColor = Color.LightPink;
                            }
                            // XAxisMinimum/XAxisMaximum honour an active ScaleView zoom, so the
                            // three cases follow what is actually on screen.
                            if (elapsedTimeInSeconds < XAxisMinimum)
                            {
                                DrawPacketBehindImage(ref g,
                                                                top,
                                                                fromTestSystem);

                                var tempRect = new Rectangle(TotalWidthOfPacketBehindTimeLineColumn,
                                                                                top,
                                                                                TotalWidthOfDescriptionColumn -
                                                                                TotalWidthOfPacketBehindTimeLineColumn,
                                                                                HeightOfRow);

                                TextRenderer.DrawText(g,
                                      textToDraw,
                                      font,
                                      tempRect,
                                      txtColor,
                                      bkColor,
                                     TextFormatFlags.EndEllipsis |

                                     TextFormatFlags.SingleLine |

                                     TextFormatFlags.VerticalCenter);
                            }
                            if (elapsedTimeInSeconds >= XAxisMinimum &&
                                elapsedTimeInSeconds <= XAxisMaximum)
                            {
                                DrawDescriptionImageAndText(ref g,
                                                                    top,
                                                                    font,
                                                                    textToDraw,
                                                                    elapsedTimeInSeconds,
                                                                    fromTestSystem,
                                                                    txtColor,
                                                                    bkColor);
                            }
                            if (elapsedTimeInSeconds > XAxisMaximum)
                            {
                                DrawPacketBeyondImage(ref g,
                                                                  top,
                                                                  fromTestSystem);

                                var tempRect = new Rectangle(TotalWidthOfPacketBehindTimeLineColumn,
                                                                                top,
                                                                                TotalWidthOfDescriptionColumn -
                                                                                TotalWidthOfPacketBehindTimeLineColumn,
                                                                                HeightOfRow);

                                TextRenderer.DrawText(g,
                                     textToDraw,
                                     font,
                                     tempRect, txtColor, bkColor,

                                    TextFormatFlags.EndEllipsis |

                                    TextFormatFlags.Right |

                                    TextFormatFlags.SingleLine |

                                    TextFormatFlags.VerticalCenter);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Information,
                                                    "PLOT:: DrawRows ::" + ex.ToString());
            }
        }

        /// <summary>
        /// Writes the time with six decimals in invariant culture, so 2.5 becomes "2.500000"
        /// whatever the system locale.
        /// </summary>
        private void DrawTimeStampText(ref Graphics g, Font font, double elapsedTimeInSeconds, int top)
        {
            try
            {
                var rect = new Rectangle(1, top, TotalWidthOfTimeStampColumn, HeightOfRow);

                TextRenderer.DrawText(g,
                                                 elapsedTimeInSeconds.ToString("0.000000", CultureInfo.InvariantCulture),
                                                 font,
                                                 rect,
                                                 Color.LightGray,Color.Transparent,
                                                 TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Information,
                                                                                                "PLOT:: DrawTimeStampText ::" + ex.ToString());
            }

        }

        /// <summary>
        /// Centres a 16 pixel icon in the 30 pixel behind column: left is the timestamp width + 15
        /// - 8, and top + 7 places it vertically in the 28 pixel row. The icon shows whether the
        /// packet came from the tester or the device.
        /// </summary>
        private bool DrawPacketBehindImage(ref Graphics g, int top, bool isTestPkt)
        {
            try
            {
                var left = TotalWidthOfTimeStampColumn + ((PacketBehindTimeColumnLength / 2) - 8);

                var rect = new Rectangle(left, top + 7, 16, 16);

                if (isTestPkt)
                {
                    g.DrawImage(Properties.Resources.Tester, rect);
                }
                else
                {
                    g.DrawImage(Properties.Resources.Device, rect);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Information,
                                                                                                "PLOT:: DrawPacketBehindImage ::" + ex.ToString());
            }

            return true;
        }

        /// <summary>
        /// Places the icon at the packet's time on the layout X axis and writes the text from the
        /// icon's right edge to the end of the description column. Nothing is drawn when that pixel
        /// is at or past the right edge of the description column.
        /// </summary>
        private void DrawDescriptionImageAndText(ref Graphics g,
                                                 int top,
                                                 Font font,
                                                 string descriptionString,
                                                 double elapsedTimeInSeconds,
                                                 bool isTestPkt,
                                                 Color txtColor,
                                                 Color bkColor)
        {
            try
            {
                var x = (float)_layoutChartArea.AxisX.ValueToPixelPosition(elapsedTimeInSeconds);

                if ((x) < TotalWidthOfDescriptionColumn)
                {
                    var rect = new RectangleF(x, top + 7, 16, 16);

                    if (isTestPkt)
                    {
                        g.DrawImage(Properties.Resources.Tester, rect);
                    }
                    else
                    {
                        g.DrawImage(Properties.Resources.Device, rect);
                    }

                    var tempWidth = TotalWidthOfDescriptionColumn - x;

                    var tempRect = new Rectangle(Convert.ToInt32(rect.Right),
                                                 top,
                                                 Convert.ToInt32(tempWidth),
                                                 HeightOfRow);

                    var viableTextWidth = new Rectangle(TotalWidthOfPacketBehindTimeLineColumn+2,
                                                        top,
                                                        Convert.ToInt32(x- PacketBehindTimeColumnLength),
                                                        HeightOfRow);

                    TextRenderer.DrawText(g,
                                          descriptionString,
                                          font,
                                          tempRect,
                                          txtColor,
                                          bkColor,
                                          TextFormatFlags.EndEllipsis |
                                          TextFormatFlags.SingleLine |
                                          TextFormatFlags.VerticalCenter);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Information,
                                                   "PLOT:: DrawPacketBehindImage ::" + ex.ToString());
            }
        }

        /// <summary>
        /// Puts the icon 8 pixels inside the beyond column that begins at the description column's
        /// right edge.
        /// </summary>
        private void DrawPacketBeyondImage(ref Graphics g, int top, bool isTestPkt)
        {
            try
            {
                var left = TotalWidthOfDescriptionColumn;

                var rect = new Rectangle(left + 8, top + 7, 16, 16);

                if (isTestPkt)
                {
                    g.DrawImage(Properties.Resources.Tester, rect);
                }
                else
                {
                    g.DrawImage(Properties.Resources.Device, rect);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Information,
                                                                                                "PLOT:: DrawPacketBeyondImage ::" + ex.ToString());
            }

        }

        private void Drawborder(Graphics g,int imouseClickLoc)
        {
        }
        #endregion

        #region Axis and Zoom

        /// <summary>
        /// Sets the zoom flag and makes the pan flag its opposite, then passes zoom on to the
        /// layout area. Since the two flags are always opposite afterwards, SetAnnotationMovement
        /// gets false on either branch, so the rectangle annotations stay locked until RefreshView
        /// allows moving again.
        /// </summary>
        public void SetZoomEnabled(bool bEnable)
        {
            _zoomEnabled = bEnable;

            _panEnabled = !_zoomEnabled;

            _layoutChartArea.SetZoomEnabled(_zoomEnabled);

            SetAnnotationMovement(!_zoomEnabled && !_panEnabled);
        }

        /// <summary>
        /// Widens the window to the left by half its width and to the right by 10 s, each clamped
        /// to the stored data range, and sets ten equal intervals. For example data 0..100 and view
        /// 40..60 give 30..70 with interval 4. Outside live update, a result wider than the stored
        /// data shows the full data range instead; otherwise the horizontal scroll bar is set to
        /// cover the data with its thumb at the new right edge.
        /// </summary>
        public void ZoomOut()
        {
            var currentMin = AxisXMinimum;

            var currentMax = AxisXMaximum;

            // Axis limits that are both zero are replaced with the stored data range.
            if (AxisXMinimum == 0.0d && AxisXMaximum == 0.0d)
            {
                AxisXMinimum = _dataStore.MinTime;

                AxisXMaximum = _dataStore.MaxTime;
            }

            var range = currentMax - currentMin;

            var newMin = currentMin - range * 0.5;

            newMin = newMin < _dataStore.MinTime ? _dataStore.MinTime : newMin;

            currentMax = currentMax + 10.0d < _dataStore.MaxTime ? currentMax + 10.0d : _dataStore.MaxTime;

            var newMax = currentMax;

            // Ten intervals span the new window, rounded to 6 decimals to match the microsecond
            // axis label format.
            var interval = Math.Round((newMax - newMin) / 10, 6);

            if (!PlotHelper.IsLiveUpdate)
            {
                newMax = newMax > _dataStore.MaxTime ? _dataStore.MaxTime : newMax;

                // Compared as decimals so tiny floating point differences do not decide whether
                // the whole data range is shown.
                if (Convert.ToDecimal(_dataStore.MaxTime) - Convert.ToDecimal(10 * interval) < Convert.ToDecimal(_dataStore.MinTime))
                {
                    newMin = _dataStore.MinTime;

                    newMax = _dataStore.MaxTime;

                    interval = Math.Round((newMax - newMin) / 10, 6);

                    RefreshView(newMin, newMax);

                    AxisXInteval = interval;

                    AxisXMinimum = newMin;

                    AxisXMaximum = newMax;

                    SetScaleSize(10 * interval);

                    return;
                }
            }

            SetScaleSize(10 * interval);

            AxisXInteval = interval;

            AxisXMinimum = newMin;

            AxisXMaximum = newMax;

            RefreshView(newMin, newMax);

            // The scroll bar covers all stored data; one step moves by one full window width.
            axisScrollBar.Minimum = Convert.ToDecimal(_dataStore.MinTime);

            axisScrollBar.Maximum = Convert.ToDecimal(_dataStore.MaxTime);

            axisScrollBar.SmallChange = Convert.ToDecimal(interval * 10);

            axisScrollBar.LargeChange = Convert.ToDecimal(interval * 10);

            axisScrollBar.Value = Convert.ToDecimal(newMax);
        }

        /// <summary>
        /// Visible left edge of the layout area; while the ScaleView is zoomed this is the view
        /// minimum rather than the axis minimum.
        /// </summary>
        public double XAxisMinimum
        {
            get
            {



                var min = _layoutChartArea.AxisX.ScaleView.IsZoomed
                                   ? _layoutChartArea.AxisX.ScaleView.ViewMinimum
                                   : _layoutChartArea.AxisX.Minimum;

                return min;
            }
        }

        /// <summary>
        /// Visible right edge of the layout area, following the ScaleView in the same way as
        /// XAxisMinimum.
        /// </summary>
        public double XAxisMaximum
        {
            get
            {
                var max = _layoutChartArea.AxisX.ScaleView.IsZoomed
                                   ? _layoutChartArea.AxisX.ScaleView.ViewMaximum
                                   : _layoutChartArea.AxisX.Maximum;

                return max;
            }
        }

        /// <summary>
        /// Reads the layout area and writes every area, which keeps all channels aligned in time.
        /// The foreach casts each area to BaseChartArea, so every area in the chart must be one.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double AxisXMinimum
        {
            get { return _layoutChartArea.AxisXMinimum; }
            set
            {
                foreach (BaseChartArea chartArea in BaseChart.ChartAreas)
                {
                    chartArea.AxisXMinimum = value;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double AxisXMaximum
        {
            get { return _layoutChartArea.AxisXMaximum; }
            set
            {
                foreach (BaseChartArea chartArea in BaseChart.ChartAreas)
                {
                    chartArea.AxisXMaximum = value;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double AxisYMaximum
        {
            get { return _layoutChartArea.AxisYMaximum; }
            set
            {
                foreach (BaseChartArea chartArea in BaseChart.ChartAreas)
                {
                    chartArea.AxisYMaximum = value;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double AxisYMinimum
        {
            get { return _layoutChartArea.AxisYMinimum; }
            set
            {
                foreach (BaseChartArea chartArea in BaseChart.ChartAreas)
                {
                    chartArea.AxisYMinimum = value;
                }
            }
        }

        /// <summary>
        /// Shared X interval in seconds; many scroll and pan steps treat ten of these intervals as
        /// the window width.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public double AxisXInteval
        {
            get { return _layoutChartArea.AxisX.Interval; }
            set
            {
                foreach (BaseChartArea chartArea in BaseChart.ChartAreas)
                {
                    chartArea.AxisX.Interval = value;
                }
            }
        }


        #endregion

        #region Markers

        /// <summary>
        /// Values 1 and 2 are the indices accepted by UpdatedCustomeMarkerposition.
        /// </summary>
        public enum MarkerType
        {
            None=0,
            X=1,
            O=2,
        }

        /// <summary>
        /// Finds or creates the annotation named XMARKER, then positions it. With autoPlace it goes
        /// to 20 percent of the X axis, for example 5 on 0..25; otherwise it goes to the given
        /// time, or to the time under the last right-click point, and the per-channel values are
        /// recomputed. The created marker's height is the inner plot height in pixels.
        /// </summary>
        private void UpdateXMarker(bool autoPlace = false, double dcustometimestamp=double.NaN )
        {
           

            var toAdd = true;

            XMarker marker = null;

            // If several annotations carry this name, the last one in the collection is used.
            foreach (Annotation annotation in BaseChart.Annotations)
            {
                if(annotation.Name != "XMARKER")
                    continue;

                marker = (XMarker) annotation;

                toAdd = false;
            }

            if (toAdd)
            {
                var markerHeight = BaseChart.Height *
                    (_layoutChartArea.InnerPlotPosition.Height / 100f);

                marker = new XMarker(_layoutChartArea.AxisX, "BG",markerHeight);

                BaseChart.Annotations.Add(marker);
            }

            _xMarker = marker;

            if (!autoPlace)
            {
                if(!double.IsNaN(dcustometimestamp))
                    marker.X = dcustometimestamp;
                else
                    marker.X = _layoutChartArea.AxisX.PixelPositionToValue(_mouseDownPoint.X);

                // Manual placement also resets Y to zero; auto placement leaves Y and the stored
                // channel values as they were.
                marker.Y = 0;

                UpdateYAxisValueForMarker(_xMarker, marker.X);
            }
            else
                marker.X = _layoutChartArea.AxisX.Minimum + (0.2 * (_layoutChartArea.AxisX.Maximum -
                                                        _layoutChartArea.AxisX.Minimum));
        }

        /// <summary>
        /// Same pattern as UpdateXMarker for the OMARKER annotation, but auto placement uses 80
        /// percent of the axis, for example 20 on 0..25.
        /// </summary>
        private void UpdateOMarker(bool autoPlace = false, double dCustomTimestamp = double.NaN)
        {

            var toAdd = true;

            OMarker marker = null;

            foreach (Annotation annotation in BaseChart.Annotations)
            {
                if (annotation.Name != "OMARKER")
                    continue;

                marker = (OMarker)annotation;

                toAdd = false;
            }

            if (toAdd)
            {
                var markerHeight = BaseChart.Height *
                    (_layoutChartArea.InnerPlotPosition.Height / 100f);

                marker = new OMarker(_layoutChartArea.AxisX, "BG", markerHeight);

                BaseChart.Annotations.Add(marker);
            }

            _oMarker = marker;

            if (!autoPlace)
            {
                if (!double.IsNaN(dCustomTimestamp))
                    marker.X = dCustomTimestamp;
                else
                    marker.X = _layoutChartArea.AxisX.PixelPositionToValue(_mouseDownPoint.X);

                marker.Y = 0;

                UpdateYAxisValueForMarker(_oMarker, marker.X);
            }
            else
                marker.X = _layoutChartArea.AxisX.Minimum + (0.8 * (_layoutChartArea.AxisX.Maximum -
                                                        _layoutChartArea.AxisX.Minimum));
        }

        /// <summary>
        /// Stores the flag used by DrawMarkerIdentifiers, shows or hides both markers if they
        /// exist, enables or disables their menu items and invalidates the chart to repaint.
        /// </summary>
        public void SetMarkerStatus(bool markerStatus)
        {
            _markerStatus = markerStatus;

            Annotation marker = BaseChart.Annotations.FindByName("XMARKER");

            Annotation oMarker = BaseChart.Annotations.FindByName("OMARKER");

            if (marker != null)
            {
                marker.Visible = markerStatus;
            }

            if (oMarker != null)
            {
                oMarker.Visible = markerStatus;
            }

            MarkerXItem.Enabled = markerStatus;

            MarkerOItem.Enabled = markerStatus;

            BaseChart.Invalidate();
        }

        /// <summary>
        /// Records, for each displayed channel, the store's value at the marker time; the marker
        /// keeps one point per channel number, which the labels read. A null marker is ignored.
        /// </summary>
        private void UpdateYAxisValueForMarker(BaseMarker marker, double xvalue)
        {
            if(marker == null)
                return;

            foreach (KeyValuePair<int, IDisplaySeries> item in _displaySeriesData)
            {
                var yValue = _dataStore.GetValueAtTimeForChannel(item.Key, xvalue);

                marker.AddYAxisValueForChannel(item.Key,
                                                  new BasePoint {Time = xvalue, Value = yValue});
            }
        }

        /// <summary>
        /// Draws the marker labels over the chart: the X time ending at the marker line, the O time
        /// starting at it, each followed by a stack of per-channel values, and finally the X-to-O
        /// and O-to-X differences below each stack. A marker outside the visible range is skipped;
        /// an O marker out of range returns early and also skips the difference labels.
        /// </summary>
        private void DrawMarkerIdentifiers(Graphics g)
        {
            try
            {
                var xheight = 20.0f;
                var oheight = 20.0f;
                var format = new StringFormat();
                format.LineAlignment = StringAlignment.Far;

                float yOffset = 0;
                float yoOffset = 0;

                // The X label is drawn only while the marker is inside the current axis range.
                if (_xMarker != null && _markerStatus &&
                    !(_xMarker.X < AxisXMinimum || _xMarker.X > AxisXMaximum))
                {

                    var xpos = _layoutChartArea.AxisX.ValueToPixelPosition(_xMarker.X);
                    var ypos = (float)(_layoutChartArea.AxisY.ValueToPixelPosition(_layoutChartArea.AxisY.Minimum));
                    
                    using (Font fontHeader = new Font("Agency FB", 12.5f))
                    {
                        // Times are rounded to 6 decimals in the label.
                        var xtext = string.Format("X= {0} s", Math.Round(_xMarker.X, 6));
                        var xMarker = "X";
                       
                        var xTextSize = g.MeasureString(xtext, fontHeader);
                        var xMarkerSize = g.MeasureString(xMarker, fontHeader);
                        var rect = new RectangleF((float)(xpos - xTextSize.Width),
                                                  40,
                                                  xTextSize.Width,
                                                  xTextSize.Height);
                        // The small "X" tag sits at the bottom of the plot, just left of the
                        // marker pixel.
                        var xRect = new RectangleF((float)(xpos - xMarkerSize.Width),
                                                   ypos - xMarkerSize.Height,
                                                   xMarkerSize.Width,
                                                   xMarkerSize.Height);
                        xheight = xMarkerSize.Height;
                        g.FillRectangle(Brushes.Brown,rect);

                        g.FillRectangle(Brushes.Brown, xRect);

                        g.DrawString(xtext, fontHeader, Brushes.White, rect);

                        g.DrawString(xMarker, fontHeader, Brushes.White, xRect,format);

                        var top = rect.Bottom + 5;

                        foreach (KeyValuePair<int, BasePoint> item in _xMarker.MarkerYValues)
                        {
                            int channelNumber = item.Key;
                            var displayText = "-";
                            // Channels no longer in _displaySeriesData, for example after the
                            // chart was rebuilt, are labelled with their number.
                            if(_displaySeriesData.ContainsKey(channelNumber))
                            {
                                displayText = _displaySeriesData[channelNumber].ChartAreaName;
                            }
                            else
                            {
                                displayText = channelNumber.ToString();
                            }
                            var point = item.Value;

                            var text = string.Format("{0}={1}",displayText, point.Value.ToString("0.0000"));

                            var textSize = g.MeasureString(text, fontHeader);

                            var tempTextYOffset = DrawYAxisMarkers(g,
                                                         Brushes.Brown,
                                                         new RectangleF((float)(xpos - textSize.Width),top, textSize.Width, textSize.Height),
                                                         fontHeader,
                                                         text);
                            
                            // Each value box goes 5 pixels below the previous one; yOffset then
                            // tells the difference label where this stack ends.
                            top = top + tempTextYOffset + 5;
                        }

                        yOffset = top;
                    }
                }

                if (_oMarker != null && _markerStatus)
                {
                    if (_oMarker.X < AxisXMinimum || _oMarker.X > AxisXMaximum)
                        return;

                    var xpos = _layoutChartArea.AxisX.ValueToPixelPosition(_oMarker.X);
                    var ypos = (float)(_layoutChartArea.AxisY.ValueToPixelPosition(_layoutChartArea.AxisY.Minimum));

                    using (Font fontHeader = new Font("Agency FB", 12.5f))
                    {
                        var xtext = string.Format("X= {0} s", Math.Round(_oMarker.X, 6));
                        var xMarker = "O";

                        var xTextSize = g.MeasureString(xtext, fontHeader);
                        var xMarkerSize = g.MeasureString(xMarker, fontHeader);
                        var rect = new RectangleF((float)(xpos ),
                                                  40,
                                                  xTextSize.Width,
                                                  xTextSize.Height);
                        // Near the right edge the O label is flipped to the left of the line; the
                        // threshold is the last 2 percent of AxisXMaximum, for example above 24.5
                        // on a maximum of 25, and only when the marker time is above 3.
                        if(_oMarker.X > 3 && _oMarker.X > (AxisXMaximum - (AxisXMaximum* 0.02)))
                            rect = new RectangleF((float)(xpos-xTextSize.Width),
                                                  40,
                                                  xTextSize.Width,
                                                  xTextSize.Height);
                        oheight = xMarkerSize.Height;

                        var xRect = new RectangleF((float)(xpos),
                                                   ypos - xMarkerSize.Height,
                                                   xMarkerSize.Width,
                                                   xMarkerSize.Height);

                        g.FillRectangle(Brushes.SlateBlue, rect);

                        g.FillRectangle(Brushes.SlateBlue, xRect);

                        g.DrawString(xtext, fontHeader, Brushes.White, rect);

                        g.DrawString(xMarker, fontHeader, Brushes.White, xRect);

                        var top = rect.Bottom + 5;

                        foreach (KeyValuePair<int, BasePoint> item in _oMarker.MarkerYValues)
                        {
                            int channelNumber = item.Key;
                            var displayText = "-";
                            if (_displaySeriesData.ContainsKey(channelNumber))
                            {
                                displayText = _displaySeriesData[channelNumber].ChartAreaName;
                            }
                            else
                            {
                                displayText = channelNumber.ToString();
                            }
                            var point = item.Value;

                            var text = string.Format("{0}={1}", displayText, point.Value.ToString("0.0000"));

                            var tempTextYOffset = 0.0f;
                            if (_oMarker.X > 3 && _oMarker.X > (AxisXMaximum - (AxisXMaximum * 0.02)))
                            {
                                var textSize = g.MeasureString(text, fontHeader);
                                tempTextYOffset = DrawYAxisMarkers(g,
                                                               Brushes.SlateBlue,
                                                               new RectangleF((float)(xpos - textSize.Width), top,
                                                                              textSize.Width, rect.Height),
                                                               fontHeader,
                                                               text);
                            }
                            else
                                tempTextYOffset = DrawYAxisMarkers(g,
                                                               Brushes.SlateBlue,
                                                               new RectangleF(rect.Left, top, rect.Width, rect.Height),
                                                               fontHeader,
                                                               text);

                            top = top + tempTextYOffset + 5;
                        }

                        yoOffset = top;
                    }
                }

                // Both differences are shown; X to O is X minus O and O to X is the negation, for
                // example 3.2 s and -3.2 s for X at 8.2 and O at 5. If X is out of view its stack
                // offset stays 0, so its difference label is drawn near the top.
                if (_xMarker != null && _oMarker != null && _markerStatus)
                {
                    var xpos = _layoutChartArea.AxisX.ValueToPixelPosition(_xMarker.X);
                    var opos = _layoutChartArea.AxisX.ValueToPixelPosition(_oMarker.X);

                    using (Font fontHeader = new Font("Agency FB", 12.5f))
                    {
                        var xTOoData = _xMarker.X - _oMarker.X;
                        var oTOxData = _oMarker.X - _xMarker.X;

                        var xtext = string.Format("X to O = {0} s", Math.Round(xTOoData, 6));
                        var otext = string.Format("O to X= {0} s", Math.Round(oTOxData, 6));


                        var xSize = g.MeasureString(xtext, fontHeader);
                        var oSize = g.MeasureString(otext, fontHeader);
                        var xRect = new RectangleF((float)(xpos - xSize.Width), yOffset +10, xSize.Width, xSize.Height);
                        var oRect = new RectangleF((float)opos, yoOffset+10, oSize.Width, oSize.Height);

                        if (_oMarker.X > 3 && _oMarker.X > (AxisXMaximum - (AxisXMaximum * 0.02)))
                            oRect = new RectangleF((float)(opos - oSize.Width), yoOffset+10, oSize.Width, oSize.Height);
                        g.FillRectangle(Brushes.Brown, xRect);

                        g.DrawString(xtext, fontHeader, Brushes.White, xRect);

                        g.FillRectangle(Brushes.SlateBlue, oRect);

                        g.DrawString(otext, fontHeader, Brushes.White, oRect);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Information,
                                                                                                "PLOT::Marker Draw ::" + ex.ToString());
            }
        }

        /// <summary>
        /// Resizes the box to the measured text, fills it with the marker colour, writes the text
        /// in white and returns the height so callers can stack boxes.
        /// </summary>
        private float DrawYAxisMarkers(Graphics g, Brush brush, RectangleF rect, Font font, string s)
        {
            var size = g.MeasureString(s, font);
            rect.Size = new SizeF(size.Width, size.Height);
            g.FillRectangle(brush, rect);
            g.DrawString(s, font, Brushes.White, rect);

            return size.Height;
        }
        #endregion

        #region Merge / Unmerge

        /// <summary>
        /// Merges the series of several areas into the first one. Selected rectangle annotations
        /// are used, or all visible ones except "BGD" when none is selected; annotation names map
        /// to area names by trimming trailing 'D' characters. Already merged areas are skipped,
        /// every other area's series is moved to the base area and hidden, and ArrangeCharts then
        /// gives the freed space to the remaining areas.
        /// </summary>
        public void MergeSelectedChartAreas()
        {
            var selectedAnnotations = BaseChart.Annotations.Where(row => row.AnnotationType == "Rectangle" && row.IsSelected).ToList();

            if (!selectedAnnotations.Any())
            {
                selectedAnnotations.AddRange(BaseChart.Annotations.Where(row => row.AnnotationType == "Rectangle" && row.Name != "BGD" && row.Visible).ToList());
            }

            var selectedChartAreas = new List<BaseChartArea>();

            foreach (var selectedAnnotation in selectedAnnotations)
            {
                // SingleOrDefault throws if two areas share the trimmed name; the exception is not
                // caught here.
                var chartArea = BaseChart.ChartAreas.SingleOrDefault(row => row.Name == selectedAnnotation.Name.TrimEnd('D'));

                if (chartArea == null)
                    continue;

                var curChartArea = (BaseChartArea)chartArea;

                if (curChartArea.IsMerged)
                    continue;

                selectedChartAreas.Add(curChartArea);
            }

            if (!selectedChartAreas.Any())
                return;

            _baseChartArea = selectedChartAreas[0];

            var mergedNames = _baseChartArea.Name + Environment.NewLine;

            foreach (var selectedChartArea in selectedChartAreas)
            {
                if (selectedChartArea.Name == _baseChartArea.Name)
                    continue;

                // The series is found by the area's name, so it only works where series and area
                // share a name, as Resetplot arranges.
                var series = BaseChart.Series.SingleOrDefault(row => row.Name == selectedChartArea.Name);

                if (series == null)
                    continue;

                selectedChartArea.IsMerged = true;

                series.ChartArea = _baseChartArea.Name;

                selectedChartArea.Visible = false;

                _mergedChartAreas.Add(selectedChartArea);

                mergedNames = mergedNames + selectedChartArea.Name + Environment.NewLine;
            }

            _baseChartArea.IsMerged = true;

            // The annotation grows 7 units per entry in _mergedChartAreas, which counts all areas
            // merged since the last unmerge, not only this call's.
            _baseChartArea.RectangleAnnotation.Height += _mergedChartAreas.Count * 7;

            // The annotation lists the base and merged area names, one per line.
            _baseChartArea.RectangleAnnotation.Text = mergedNames;

            _baseChartArea.BackColor = Color.FromArgb(25, 48, 48, 48);

            ArrangeCharts();
        }

        /// <summary>
        /// Undoes every merge at once: all recorded areas get their series back and become visible,
        /// and the last base area gets its flag, colour and text restored. Areas that were bases of
        /// earlier merge calls are not reset here.
        /// </summary>
        public void UnMergeSelectedChartArea()
        {
            if (!_mergedChartAreas.Any())
                return;

            foreach (var mergedChartArea in _mergedChartAreas)
            {
                var series = BaseChart.Series.SingleOrDefault(row => row.Name == mergedChartArea.Name);

                if (series == null)
                    continue;

                series.ChartArea = mergedChartArea.Name;

                mergedChartArea.Visible = true;

                mergedChartArea.IsMerged = false;
            }

            if (_baseChartArea != null)
            {
                _baseChartArea.IsMerged = false;

                _baseChartArea.ResetBackgroundColor();

                _baseChartArea.RectangleAnnotation.Text = _baseChartArea.Name;
            }

            _mergedChartAreas.Clear();

            ArrangeCharts();
        }
        #endregion

        #region AnnotationBox

        /// <summary>
        /// Highlights the border of each display area whose annotation is selected and tells the
        /// control panel whether any plain RectangleAnnotation is selected. The exact type check
        /// means subclasses of RectangleAnnotation do not count.
        /// </summary>
        private void BaseChart_AnnotationSelectionChanged(object sender, System.EventArgs e)
        {
            var annotations = BaseChart.Annotations.Where(row => row.GetType() == typeof(RectangleAnnotation) && row.IsSelected);

            #region

            foreach (KeyValuePair<int, IDisplaySeries> item in _displaySeriesData)
            {
                var baseChartArea = BaseChart.ChartAreas.FindByName(_displaySeriesData[item.Key].Name) as BaseChartArea;

                if (baseChartArea != null)
                {
                    baseChartArea.ConfigBorderColor(false);
                    if (baseChartArea.RectangleAnnotation.IsSelected)
                    {
                        baseChartArea.ConfigBorderColor(true);
                    }
                }
            }

            #endregion

            if (annotations.Any())
            {
                ChartControlPanel.ChannelsSelected(true);
            }
            else
            {
                ChartControlPanel.ChannelsSelected(false);
            }
        }

        /// <summary>
        /// While a rectangle annotation is dragged, moves its chart area so the annotation stays at
        /// the area's vertical centre. For example annotation Y 50, area height 20 and annotation
        /// height 7 give 50 - 10 + 3.5 = 43.5; results outside 5 to 99 percent are ignored.
        /// Vertical line annotations are pinned to Y 0, and marker values are refreshed while the
        /// drag runs.
        /// </summary>
        private void BaseChart_AnnotationPositionChanging(object sender, AnnotationPositionChangingEventArgs e)
        {
            var rect = e.Annotation as RectangleAnnotation;

            #region RectangleAnnotation

            if (rect != null)
            {
                // The annotation's position is read back from the chart's collection by name.
                var currYpos = BaseChart.Annotations[e.Annotation.Name].Y;

                var chartArea = BaseChart.ChartAreas.SingleOrDefault(row => ((BaseChartArea)row).RectangleAnnotation.Name ==
                                                                   e.Annotation.Name);

                if (chartArea == null)
                    return;

                var height = chartArea.Position.Height;

                var autoYPos = (float)currYpos - (height / 2.0f) + ((float)e.Annotation.Height / 2.0f);

                if (autoYPos > 99.0f || autoYPos < 5.0f)
                    return;

                chartArea.Position.Y = autoYPos;
            }

            #endregion

            #region VerticalLine Move

            var vRect = e.Annotation as VerticalLineAnnotation;

            if (vRect != null)
            {
                vRect.Y = 0;
            }

            #endregion

            if(_xMarker!=null)
            {
                UpdateYAxisValueForMarker(_xMarker, _xMarker.X);
            }
            if (_oMarker != null)
            {
                UpdateYAxisValueForMarker(_oMarker, _oMarker.X);
            }
        }

        private void BaseChart_AnnotationPositionChanged(object sender, System.EventArgs e)
        {
            if (_xMarker != null)
            {
                UpdateYAxisValueForMarker(_xMarker, _xMarker.X);
            }
            if (_oMarker != null)
            {
                UpdateYAxisValueForMarker(_oMarker, _oMarker.X);
            }
        }

        /// <summary>
        /// Allows or blocks dragging of every display area's rectangle annotation; the "BG" area is
        /// left out.
        /// </summary>
        private void SetAnnotationMovement(bool move)
        {
            foreach (BaseChartArea chartArea in BaseChart.ChartAreas)
            {
                if(chartArea.Name == "BG")
                    continue;

                chartArea.RectangleAnnotation.AllowMoving = move;
            }
        }
        #endregion

        #region ContextMenuStrip
        /// <summary>
        /// Handles context menu clicks. Item names are channel display names, so an item naming an
        /// existing area toggles that area's visibility and measurement entry; anything else only
        /// flips its check and, when the name is a channel name, updates measurementchannels.
        /// Marker items fall into that second branch and their actual work is done by their Click
        /// handlers.
        /// </summary>
        private void contextMenuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            var item = BaseChart.ChartAreas.FindByName(e.ClickedItem.Name);
            if (measurementchannels == null)
                measurementchannels = new Dictionary<int, int>();
            if (item == null)
            {
                var menuitem = e.ClickedItem as ToolStripMenuItem;
                menuitem.Checked = !menuitem.Checked;
                // An unplotted channel only toggles its check mark. It is added to
                // measurementchannels when checked and removed when unchecked; items that are
                // not channels are not added.
                if (GetMeasurementChannelEnum(e.ClickedItem.Name) != -1)
                {
                    if (menuitem.Checked)
                    {
                        if (!measurementchannels.ContainsKey(GetMeasurementChannelEnum(e.ClickedItem.Name)))
                            measurementchannels.Add(GetMeasurementChannelEnum(e.ClickedItem.Name), GetMeasurementChannelEnum(e.ClickedItem.Name));
                    }
                    else
                        measurementchannels.Remove(GetMeasurementChannelEnum(e.ClickedItem.Name));
                }
            }
            else
            {
                // The measurement entry is toggled independently of the check state, so the
                // dictionary and the check mark stay in step only if they started in step.
                if (!measurementchannels.ContainsKey(GetMeasurementChannelEnum(e.ClickedItem.Name)))
                    measurementchannels.Add(GetMeasurementChannelEnum(e.ClickedItem.Name), GetMeasurementChannelEnum(e.ClickedItem.Name));
                else
                    measurementchannels.Remove(GetMeasurementChannelEnum(e.ClickedItem.Name));
                var menuItem = e.ClickedItem as ToolStripMenuItem;

                if (menuItem == null)
                    return;

                menuItem.Checked = !menuItem.Checked;

                // The area's visibility follows the new check state, and ArrangeCharts reflows the
                // remaining areas.
                item.Visible = menuItem.Checked;
                if (contextMenuStrip1.Items.ContainsKey(e.ClickedItem.Name))
                    ((ToolStripMenuItem)contextMenuStrip1.Items[e.ClickedItem.Name]).Checked = menuItem.Checked;
                ArrangeCharts();

            }

        }
        #region Toggle Menu Strip Items
        /// <summary>
        /// Drops unchecked channel items, re-adds any missing channel entries, restores the marker
        /// items' check states from saved settings and relays out the chart.
        /// </summary>
        private void UpdateContextMenu()
        {

            int itemCount = 0;

            ClearContextMenu();

            AddChannelstoContextMenu();

            MarkerXItem.Checked = Properties.Settings.Default.MarkerXItemEnabled;

            MarkerOItem.Checked = Properties.Settings.Default.MarkerOItemEnabled;

            ArrangeCharts();
        }
        /// <summary>
        /// The last three items are the designer's separator and the two marker items, so only the
        /// items before them are checked. Because RemoveAt shifts the following items up, index
        /// advances only when an item is kept. For example 14 channel items of which two are
        /// checked leave those two in front of the fixed three.
        /// </summary>
        private void ClearContextMenu()
        {

            int count = contextMenuStrip1.Items.Count;


            if (contextMenuStrip1.Items.Count > 3)
            {
                int index = 0;
                int menuCount = count - 3;


                for (int i = 0; i < menuCount; i++)
                {
                    if (contextMenuStrip1.Items[index].Name != "toolStripSeparator1")
                    {
                        if (!((ToolStripMenuItem)contextMenuStrip1.Items[index]).Checked)
                            contextMenuStrip1.Items.RemoveAt(index);
                        else
                            index++;
                    }
                    else
                        index++;
                }

            }
        }
        #endregion

        /// <summary>
        /// Places the X marker at the last right-click point and saves the item's check state to
        /// settings.
        /// </summary>
        private void MarkerXItem_Click(object sender, System.EventArgs e)
        {

            UpdateXMarker();
            Properties.Settings.Default.MarkerXItemEnabled = MarkerXItem.Checked;
            Properties.Settings.Default.Save();

        }

        /// <summary>
        /// Places the O marker at the last right-click point and saves the item's check state to
        /// settings.
        /// </summary>
        private void MarkerOItem_Click(object sender, System.EventArgs e)
        {

            UpdateOMarker();
            Properties.Settings.Default.MarkerOItemEnabled = MarkerOItem.Checked;
            Properties.Settings.Default.Save();
        }
        /// <summary>
        /// Ensures menu entries exist for channels 0 to 13 at the front of the menu, ahead of the
        /// separator; items kept by ClearContextMenu are not duplicated, only counted so the next
        /// insert goes after them.
        /// </summary>
        public void AddChannelstoContextMenu()
        {
            int itemCount = 0;
            for (int i = 0; i < 14; i++)
            {
                var itemName = GetChannelDisplayName(i);
                var toolStripItem = new ToolStripMenuItem();
                toolStripItem.Name = itemName;
                toolStripItem.Text = itemName;
                toolStripItem.Checked = false;

                if (!contextMenuStrip1.Items.ContainsKey(itemName))
                    contextMenuStrip1.Items.Insert(itemCount++, toolStripItem);
                else
                    itemCount++;
            }

        }
        /// <summary>
        /// Inverse of GetChannelDisplayName for channels 0 to 14, matched case-sensitively, so
        /// "VBUS_1" and "Vbus_2" must be spelled exactly as listed. Any other name, including the
        /// marker item names, returns -1.
        /// </summary>
        public int GetMeasurementChannelEnum(string strname)
        {
            int value = -1;
            switch (strname)
            {
                case "Vbus_A_1": value = 0;
                    break;
                case "CC2_A_1": value = 1;
                    break;
                case "CC1_A_1": value = 2;
                    break;
                case "VBUS_1": value = 3;
                    break;
                case "CC2_1": value = 4;
                    break;
                case "CC1_1": value = 5;
                    break;
                case "DP_1": value = 6;
                    break;
                case "DM_1": value = 7;
                    break;
                case "DP_A_1": value = 8;
                    break;
                case "Vbus_A_2": value = 9;
                    break;
                case "CC2_A_2": value = 10;
                    break;
                case "CC1_A_2": value = 11;
                    break;
                case "Vbus_2": value = 12;
                    break;
                case "CC2_2": value = 13;
                    break;
                case "CC1_2": value = 14;
                    break;
                default: value = -1;
                    break;
            }
            return value;
        }
        #endregion

        #region BaseChart Callbacks

        /// <summary>
        /// Requests a repaint only while the control is visible and has a window handle, turning on
        /// double buffering through the ImplementDoubleBuffering extension first; errors are
        /// logged.
        /// </summary>
        public void Redraw()
        {
            try
            {
                if (_displaySeriesData == null)
                    return;

                if (this.Visible && this.IsHandleCreated)
                {
                    this.ImplementDoubleBuffering(true);
                    this.Invalidate();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Information,
                                                     "PLOT::Redraw ::" + ex.ToString());
            }
        }

        /// <summary>
        /// Places the horizontal scroll bar under the plot between the pixels of the current X
        /// limits, 10 pixels below the bottom of the Y axis, then draws the packet list and the
        /// marker labels. Markers are drawn last so they lie over the rows.
        /// </summary>
        private void BaseChart_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                if (BaseChart.IsHandleCreated)
                {
                    var left = Convert.ToInt32(_layoutChartArea.AxisX.ValueToPixelPosition(AxisXMinimum));

                    var right = Convert.ToInt32(_layoutChartArea.AxisX.ValueToPixelPosition(AxisXMaximum));

                    var bottom =
                        Convert.ToInt32(
                            _layoutChartArea.AxisY.ValueToPixelPosition(_layoutChartArea.AxisY.Minimum));

                    axisScrollBar.Left = left;
                    axisScrollBar.Width = right - left;
                    axisScrollBar.Top = bottom + 10;
                }

                DrawBackground(e.Graphics);

                DrawRows(e.Graphics);

                DrawMarkerIdentifiers(e.Graphics);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Information,
                                                                                                "PLOT:: BaseChart Paint ::" + ex.ToString());
            }
        }

        private void BaseChart_PostPaint(object sender, System.Windows.Forms.DataVisualization.Charting.ChartPaintEventArgs e)
        {
        }
        #endregion

        #region Populating Data on BaseChart

        /// <summary>
        /// Copies the points in start..end from the store into each displayed series and repaints.
        /// It skips work when throttled, when either limit is NaN, when the window has zero width
        /// or when the store holds no data. Each channel gets the point just before the window, the
        /// points inside it and the point just after it, so lines reach the window edges.
        /// </summary>
        private void RefreshView(double start, double end, DataAppendType dataAppendType = DataAppendType.FreshData)
        {
            try
            {
                var isLiveUpdate = PlotHelper.IsLiveUpdate;

                var ts = DateTime.Now - m_LastUpdateTime;

                var displayUpdateTimeMilliSeconds = DISPLAY_UPDATE_TIME_IN_MILLISECONDS;

                // In live update only appended refreshes are throttled, to one per 250 ms;
                // FreshData always goes through.
                if (isLiveUpdate && dataAppendType != DataAppendType.FreshData)
                {
                    if (ts.TotalMilliseconds < displayUpdateTimeMilliSeconds)
                    {
                        return;
                    }
                }

                // The time stamp is taken before the guards below, so a refresh rejected by them
                // still counts for the throttle.
                m_LastUpdateTime = DateTime.Now;

                // Equals is used because Double.Equals(double.NaN) is true for NaN, whereas ==
                // never is.
                if (_dataStore.MinTime.Equals(double.NaN) || _dataStore.MaxTime.Equals(double.NaN))
                {
                    return;
                }

                if (start.Equals(double.NaN) || end.Equals(double.NaN))
                {
                    return;
                }

                if (Math.Abs(end - start).Equals(0.0d))
                {
                    return;
                }

                // A store whose limits are both zero is treated as empty.
                if (_dataStore.MinTime.Equals(0.0d) &&

                    _dataStore.MaxTime.Equals(0.0d))
                {
                    return;
                }



                double currentTimeMin, currentTimeMax;

                currentTimeMin = start;

                currentTimeMax = end;

                #region Clear points

                // An appended refresh that falls entirely inside the current axis range adds
                // nothing new and is skipped.
                if (end < AxisXMaximum && dataAppendType != DataAppendType.FreshData && start > AxisXMinimum)
                {
                    return;
                }

                // Outside live update, point changes are batched with SuspendUpdates and released
                // by the matching ResumeUpdates below.
                if (!isLiveUpdate)
                {
                    if (dataAppendType == DataAppendType.FreshData ||

                        dataAppendType == DataAppendType.AppnendStart)
                    {
                        SuspendUpdates();
                    }
                }

                if (dataAppendType == DataAppendType.FreshData)
                {
                    foreach (ChartArea chartArea in BaseChart.ChartAreas)
                    {
                        var curChartArea = chartArea as BaseChartArea;

                        if (curChartArea == null)
                        {
                            continue;
                        }

                        if (curChartArea is LayoutChartArea)
                        {
                            // In live update the layout area's X labels are turned off during a
                            // fresh refresh.
                            if (isLiveUpdate)

                                curChartArea.AxisX.LabelStyle.Enabled = false;

                            continue;
                        }

                        // Every display series is emptied before the new window is filled; series
                        // are found by the area's name.
                        EvsaDex.Extensions.ChartExtension.ClearPoints(BaseChart.Series.FindByName(curChartArea.Name));
                    }
                }

                #endregion Clear points

                #region Draw Points

                if (currentTimeMin < currentTimeMax)
                {
                    foreach (var item in _displaySeriesData)
                    {
                        #region ObtainPoints

                        var priorPoint = _dataStore.GetPriorPoint(item.Key, currentTimeMin);

                        var nextPoint = _dataStore.GetNextPoint(item.Key, currentTimeMax);

                        var basePoints = _dataStore.GetPointsInBetween(item.Key, currentTimeMin, currentTimeMax);

                        // Two extra slots hold the prior and next points; for example three points
                        // inside the window make an array of five. Null entries are skipped when
                        // the series is filled.
                        var tempBasePoints = new BasePoint[basePoints.Length + 2];

                        tempBasePoints[0] = priorPoint;

                        basePoints.CopyTo(tempBasePoints, 1);

                        tempBasePoints[tempBasePoints.Length - 1] = nextPoint;

                        basePoints = tempBasePoints;

                        var curMax = AddPointsToSeries(item.Key, basePoints, dataAppendType);

                        // A point beyond the requested window raises the store's MaxTime, so later
                        // range checks include it.
                        if (curMax > currentTimeMax)
                        {
                            _dataStore.MaxTime = curMax;
                        }

                        #endregion ObtainPoints
                    }
                }
                #endregion Draw Points

                foreach (ChartArea chartArea in BaseChart.ChartAreas)
                {
                    var curChartArea = chartArea as BaseChartArea;

                    if (curChartArea == null)
                    {
                        continue;
                    }

                    if (curChartArea is LayoutChartArea)
                    {
                        continue;
                    }

                    // Re-enables dragging of all display annotations, undoing the lock from
                    // SetZoomEnabled.
                    curChartArea.RectangleAnnotation.AllowMoving = true;
                }

                

                if (!isLiveUpdate)
                {
                    if (dataAppendType == DataAppendType.FreshData ||

                        dataAppendType == DataAppendType.AppnendStart)
                    {
                        ResumeUpdates();
                    }
                }
                Redraw();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Information,
                                                                                                "PLOT:: Refresh View ::" + ex.ToString());
            }

        }

        /// <summary>
        /// Returns the control to its start state: empty store, no packet rows, live update on,
        /// layout area only, no markers, a 0..25 s window with microsecond labels, Normal mode and
        /// no zoom. The constructor and the capture start handler both rely on it; errors are
        /// logged.
        /// </summary>
        public void ClearAllData()
        {
            try
            {
                _dataStore.ClearAllData();

                _lCCLinepktInd = 0;

                scrollBar.Maximum = 0;

                scrollBar.Minimum = 0;

                scrollBar.Value = 0;

                PlotHelper.IsLiveUpdate = true;

                _zoomEnabled = false;

                _panEnabled = false;

                // Called with null so only the layout area is rebuilt; that call returns before
                // touching the axes, which are therefore set explicitly further down.
                InitializeChart(null, m_INITIAL_PLOT_START_TIME, m_INITIAL_PLOT_END_TIME);

                _xMarker = null;

                _oMarker = null;

                SetScaleSize(m_INITIAL_PLOT_SCALE_SIZE);

                SetAxisScrollBarVisibility(false);

                // Adds a sixth point at (10, 6) to the layout series after InitializeChart added
                // five.
                _layoutSeries.Points.AddXY(10, 6);

                // Six decimals of seconds on the layout X axis.
                _layoutChartArea.AxisX.LabelStyle.Format = "{0.000000}s";

                SetChartMode(ChartMode.Normal);

                SetZoomEnabled(false);

                SetScaleSize(m_INITIAL_PLOT_SCALE_SIZE);

                BaseChart.Invalidate();

                BaseChart.Update();

                AxisXMinimum = m_INITIAL_PLOT_START_TIME;

                AxisXMaximum = m_INITIAL_PLOT_END_TIME;

                ChartControlPanel.InitializeControls();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Information,
                                                                                                "PLOT::ClearAllData ::" + ex.ToString());
            }
        }

        /// <summary>
        /// Shows or hides the horizontal scroll bar, adjusts the X tick size to match and
        /// recomputes the packet scroll range: the packet index when fewer packets than rows exist,
        /// otherwise index minus visible rows, for example 100 - 5 = 95.
        /// </summary>
        private void SetAxisScrollBarVisibility(bool visible)
        {
            axisScrollBar.Visible = visible;

            _layoutChartArea.AxisX.MajorTickMark.Size = visible ? 4f : 0.8f;


            scrollBar.Minimum = 0;
            if (_lCCLinepktInd < TotalRows)
            {
                scrollBar.Maximum = _lCCLinepktInd;
            }
            else
            {
                scrollBar.Maximum = _lCCLinepktInd - TotalRows;
            }
        }

        /// <summary>
        /// Exposes the store instance itself, so callers act on the same data this control draws.
        /// </summary>
        public DataStore GetDataStoreHandle
        {
            get { return _dataStore; }
        }

        public double GetCurrentFilesize
        {

            get
            {
                return _dataStore.GetCurrentFileSize();
            }
        }

        public HostState CClinePktLoadStatus
        {
            get { return _dataStore.CClinePktLoadstate; }
            set { _dataStore.CClinePktLoadstate = value; }
        }

        public HostState SignalLoadStatus
        {
            get { return _dataStore.SignalLoadstate; }
            set { _dataStore.SignalLoadstate = value; }
        }

        /// <summary>
        /// The store's packet dictionary, keyed by packet index, which DrawRows and the scroll
        /// handler read.
        /// </summary>
        public SortedDictionary<int, CClinePktData> CClineMessages
        {
            get { return _dataStore.PacketData; }
        }
        #endregion
       
        /// <summary>
        /// Window that ClearAllData restores: 0 to 25 seconds.
        /// </summary>
        private double m_INITIAL_PLOT_START_TIME = 0.0d;
        private double m_INITIAL_PLOT_END_TIME = 25.0d;


        /// <summary>
        /// Window width ClearAllData passes to SetScaleSize.
        /// </summary>
        private double m_INITIAL_PLOT_SCALE_SIZE = 25.0d;

        /// <summary>
        /// Time of the last refresh that passed the throttle in RefreshView.
        /// </summary>
        private DateTime m_LastUpdateTime = DateTime.Now;

        /// <summary>
        /// Minimum gap between throttled live refreshes in RefreshView.
        /// </summary>
        private double DISPLAY_UPDATE_TIME_IN_MILLISECONDS = 250;
        /// <summary>
        /// When set, a selection zoom only shows a message instead of zooming.
        /// </summary>
        public bool IsChartreachedMaxZoom = false;
        int _NumberOfSamplePoints = 2500;

        /// <summary>
        /// Window width used by AddDataPoints to slide the view and by SetScaleSize to decide
        /// scroll bar visibility.
        /// </summary>
        double _scaleSize = 50.0d;
        /// <summary>
        /// Raised by BaseChart_MouseClick with the clicked row's packet index.
        /// </summary>
        public EventHandler<int> pdmessageclickevent = null;
        /// <summary>
        /// Copied into the store by updateEvents; the store raises its copy from scrollBar_Scroll
        /// when a row is missing.
        /// </summary>
        public EventHandler<int> PDmessagefetchevent = null;
        /// <summary>
        /// Raised after a trace loads with the path and the file list from the store.
        /// </summary>
        public EventHandler<string> FilelocationDisp = null;
        /// <summary>
        /// Packet cap; AddPacketData trims the oldest packets once PacketData holds more than this.
        /// </summary>
        int iCclineAddpktFeq = 1000000;

        /// <summary>
        /// Highest packet index used to size the packet scroll bar.
        /// </summary>
        long _lCCLinepktInd = 0;
        /// <summary>
        /// Total packet count known for a loaded trace; used for the scroll range when the full
        /// packet list is not in memory.
        /// </summary>
        public int msgfinalIndex = 0;
        /// <summary>
        /// Row last clicked, as click Y divided by row height; -1 means none.
        /// </summary>
        int ipackclickInd = -1;
        /// <summary>
        /// Set by the list overload of AddPacketData; scrollBar_Scroll waits for it after asking
        /// for more packets.
        /// </summary>
        public bool Ispacketsread = false;
        /// <summary>
        /// Keys and values are both channel numbers; the context menu and capture start maintain
        /// it.
        /// </summary>
        public Dictionary<int, int> measurementchannels = null;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DataVisualization.Charting.Chart BaseChart;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem MarkerXItem;
        private System.Windows.Forms.ToolStripMenuItem MarkerOItem;
        public EvsaDex.CustomControls.ChartControlPanel ChartControlPanel;
        private EvsaDex.CustomControls.SplitterBar splitterBar;
        private global::FensaVio.ScrollBarEnhanced axisScrollBar;
        private global::FensaVio.ScrollBarEnhanced scrollBar;
        /// <summary>
        /// True between mouse down and mouse up in Pan mode; BaseChart_MouseMove pans only while it
        /// is set.
        /// </summary>
        private bool _mouseDown;
        /// <summary>
        /// Last right-click position; markers placed from the menu use its X.
        /// </summary>
        private Point _mouseDownPoint;
        #region Constructor(s)

        /// <summary>
        /// Builds the designer controls, creates the store and then resets everything. The scroll
        /// bars and control panel are re-parented into BaseChart so they sit over the chart, and
        /// ClearAllData runs last because it needs the store, the scroll bars and the control panel
        /// already in place.
        /// </summary>
        public FensaVio()
        {
            InitializeComponent();

            _displaySeriesData = new Dictionary<int, IDisplaySeries>();

            this.Name = "FENSAVIO";

            _dataStore = new DataStore();

            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            BaseChart.Controls.Add(axisScrollBar);
            BaseChart.Controls.Add(scrollBar);
            BaseChart.Controls.Add(ChartControlPanel);

            AddControlPanelEventHandlers();

            splitterBar.SpliterMoved += SplitterBar_SpliterMoved;

            axisScrollBar.ToolTipNeeded += AxisScrollBar_ToolTipNeeded;

            ChartControlPanel.InitializeControls();
            BaseChart.MouseClick += BaseChart_MouseClick;
            measurementchannels = new Dictionary<int, int>();
            ClearAllData();

            msgfinalIndex = 0;
        }

        /// <summary>
        /// A click above the splitter selects a row: row = Y / 28, and subscribers get the row plus
        /// the scroll offset. For example Y 60 with scroll value 40 gives row 2 and index 42. The
        /// row is also stored for the highlight drawn in DrawBackground.
        /// </summary>
        private void BaseChart_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Location.Y < splitterBar.Location.Y)
            {
                if (scrollBar == null)
                    return;
                var start = Convert.ToInt32(scrollBar.Value);
                int iclickIndex = e.Location.Y / HeightOfRow;
                ipackclickInd = iclickIndex;
                if (pdmessageclickevent != null)
                    pdmessageclickevent(null, iclickIndex + start);
            }
        }

        /// <summary>
        /// The splitter raises this while dragged; the event args carry a MouseEventArgs whose Y is
        /// relative to the bar, so the new top is the current top plus that Y. Moves outside the
        /// chart are ignored, and the relayout is called with a null sender so the 45 percent
        /// default is not applied.
        /// </summary>
        private void SplitterBar_SpliterMoved(object sender, System.EventArgs e)
        {
            MouseEventArgs mouseEvent = e as MouseEventArgs;

            var updatedTop = splitterBar.Top + mouseEvent.Y;

            if (updatedTop < 0 || updatedTop >= BaseChart.Height)
                return;

            splitterBar.Top = updatedTop;

            splitterBar.HeightPercentage = (float)splitterBar.Top / (float)BaseChart.Height;

            BaseChart_SizeChanged(null, null);
        }

        /// <summary>
        /// Stores the window width and shows the horizontal scroll bar only when the stored data
        /// span exceeds it by more than 0.0001. For example a span of 30 with a scale of 25 gives
        /// -5, so the bar is shown; a NaN span counts as 0, so the bar is hidden.
        /// </summary>
        public void SetScaleSize(double scaleSize)
        {
            _scaleSize = scaleSize;

            var val = _dataStore.MaxTime - _dataStore.MinTime;

            var value = val.Equals(double.NaN) ? 0 : _scaleSize - val;

            var visible = !(value >= -0.0001);

            SetAxisScrollBarVisibility(visible);
            this.Invalidate();
        }


        /// <summary>
        /// Stores raw samples and, in live update, refreshes the window; once data passes the right
        /// edge, the window slides so that its last quarter becomes the new first quarter. For
        /// example 0..25 with scale 25 becomes 18.75..43.75, and the scroll bar is set to the data
        /// range with its thumb at the end. Errors are logged.
        /// </summary>
        public void  AddDataPoints(int chNumber, List<Int16> data, long startTime, long sampleInterval)
        {
            try
            {
                _dataStore.AddRawData(chNumber, data, startTime, sampleInterval);

                // Outside live update the samples are stored but the view does not move.
                if (!PlotHelper.IsLiveUpdate)
                    return;

                RefreshView(AxisXMinimum, AxisXMaximum);

                var maxTime = _dataStore.MaxTime;

                if (maxTime > AxisXMaximum)
                {
                    AxisXMinimum = AxisXMaximum - (0.25 * (_scaleSize));

                    AxisXMaximum = AxisXMinimum + _scaleSize;

                    SetAxisScrollBarVisibility(true);

                    axisScrollBar.Minimum = Convert.ToDecimal(_dataStore.MinTime);

                    axisScrollBar.Maximum = Convert.ToDecimal(AxisXMaximum);

                    axisScrollBar.Value = axisScrollBar.Maximum;

                    axisScrollBar.SmallChange = Convert.ToDecimal(AxisXInteval * 10);

                    axisScrollBar.LargeChange = Convert.ToDecimal(AxisXInteval * 10);

                    Redraw();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Information,
                                                                                                "PLOT::AddDataPoints ::" + ex.ToString());
            }
        }

        /// <summary>
        /// Adds a batch of packets by Index, ignoring indices already present. Outside live update
        /// the batch replaces the stored rows, as when a page of a loaded trace is fetched; in live
        /// update the scroll bar jumps to the newest rows. Errors are logged.
        /// </summary>
        public void AddPacketData(List<CClinePktData> cclinePktDatas)
        {
            try
            {
                if (cclinePktDatas == null || !cclinePktDatas.Any())
                    return;               
                
                if (!PlotHelper.IsLiveUpdate) 
                    _dataStore.PacketData.Clear();

                for(var i=0;i< cclinePktDatas.Count;i++)
                {
                    // In live update the row index tracks the highest key, since a
                    // SortedDictionary's last entry has the largest key; outside live update it
                    // stays at msgfinalIndex.
                    if (!_dataStore.PacketData.ContainsKey(cclinePktDatas[i].Index))
                    {
                        _dataStore.PacketData.Add(cclinePktDatas[i].Index, cclinePktDatas[i]);
                        if (PlotHelper.IsLiveUpdate)
                            _lCCLinepktInd = _dataStore.PacketData.Last().Key;
                        else
                            _lCCLinepktInd = msgfinalIndex;
                    }
                       
                }
                _dataStore.CClinePktLoadstate = HostState.LoadingProgress;

                // Over the cap, the oldest packets are dropped.
                if (_dataStore.PacketData.Count > iCclineAddpktFeq)
                {
                    ClearCClinemsgsinQueue();
                }

                if (PlotHelper.IsLiveUpdate)
                {
                    scrollBar.Enabled = true;

                    if (scrollBar.Enabled)
                    {
                        scrollBar.Minimum = 0;
                        if (_lCCLinepktInd < TotalRows)
                        {
                            scrollBar.Maximum = 0;
                        }
                        else
                        {
                            scrollBar.Maximum = _lCCLinepktInd - TotalRows;
                        }
                        // The thumb is put at the end so the newest packets stay visible.
                        scrollBar.Value = scrollBar.Maximum;
                    }

                }

                BaseChart.Invalidate();

                // Signals scrollBar_Scroll that requested packets have arrived.
                Ispacketsread = true;
            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Information,
                                                                                                "PLOT::AddPacketData ::" + ex.ToString());
            }
        }

        /// <summary>
        /// Adds a single packet through the store and scrolls to the bottom; unlike the list
        /// overload the range comes from the packet count, for example 100 packets and 5 rows give
        /// 95. Errors are logged.
        /// </summary>
        public void AddPacketData(CClinePktData cclinePktData)
        {
            try
            {
                if (cclinePktData == null)
                    return;

                _dataStore.AddData(cclinePktData);
                scrollBar.Enabled = true;

                if (scrollBar.Enabled)
                {
                    scrollBar.Minimum = 0;

                    if (_dataStore.PacketData.Count < TotalRows)
                    {
                        scrollBar.Maximum = 0;
                    }
                    else
                    {
                        scrollBar.Maximum = _dataStore.PacketData.Count - TotalRows;
                    }

                    scrollBar.Value = scrollBar.Maximum;
                }

                BaseChart.Invalidate();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Information,
                                                                                                "PLOT::AddPacketData ::" + ex.ToString());
            }
        }

        /// <summary>
        /// Returns the X of the last point of every series except "BG", taking the largest, or 0
        /// when no series has points; it relies on each series holding its points in time order.
        /// </summary>
        public double GetMaxTimeStampFromSeries()
        {
            var maxTime = (double) 0;

            foreach (Series series in BaseChart.Series)
            {
                if(series.Name == "BG")
                    continue;

                if (series.Points.Count == 0)
                    continue;

                var time = series.Points[series.Points.Count - 1].XValue;

                maxTime = maxTime > time ? maxTime : time;
            }
            return maxTime;
        }
        /// <summary>
        /// Paired with ResumeUpdates so many point changes cause one redraw.
        /// </summary>
        private void SuspendUpdates()
        {
            foreach (Series series in BaseChart.Series)
            {
                series.Points.SuspendUpdates();
            }
        }

        /// <summary>
        /// Resumes every series; an exception is logged and the remaining series are not resumed.
        /// </summary>
        private void ResumeUpdates()
        {
            try
            {
                foreach (Series series in BaseChart.Series)
                {
                    series.Points.ResumeUpdates();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Information,
                                                                                                "PLOT::Chart Control Exception ::" + ex.ToString());
            }

        }

        /// <summary>
        /// Picks axis label precision from the interval: whole numbers get "{0}s", 1 or more one
        /// decimal, 0.1 to 1 three, and anything smaller four. For example 2.5 gives "{0.0}s" and
        /// 0.25 gives "{0.000}s".
        /// </summary>
        private void SetIntervalFormat(double interval)
        {
            if (Math.Abs(interval % 1) <= (Double.Epsilon * 100))
            {
                _layoutChartArea.AxisX.LabelStyle.Format = "{0}s";
            }
            else
            {
                if (interval >= 1.0d)
                {
                    _layoutChartArea.AxisX.LabelStyle.Format = "{0.0}s";
                }
                else if (interval >= 0.1d && interval < 1.0d)
                {
                    _layoutChartArea.AxisX.LabelStyle.Format = "{0.000}s";
                }
                else
                {
                    _layoutChartArea.AxisX.LabelStyle.Format = "{0.0000}s";
                }
            }
        }

        /// <summary>
        /// Writes the points into the channel's series and returns the largest time seen; that
        /// value is found only for FreshData, so other modes return 0. In live update the channel's
        /// Y2 range is set from the values, starting from 0, so the range always includes zero:
        /// values 3..5 give 0..5.
        /// </summary>
        private double AddPointsToSeries(int channel, BasePoint[] basePoints, DataAppendType dataAppendType = DataAppendType.FreshData)
        {
            double curMax = 0;

            if(BaseChart.IsDisposed)
            {
                return curMax;
            }

            // The channel must be in _displaySeriesData, otherwise the indexer throws.
            var series = BaseChart.Series.FindByName(_displaySeriesData[channel].Name);

            if (series == null || basePoints == null)
                return curMax;

            series.Points.SuspendUpdates();

            var minY = 0.0;

            var maxY = 0.0;

            var copyPoint = new BasePoint();

            // AppendEnd needs at least two existing points: the last one is held aside, the new
            // points are added and the held point is appended again so it stays at the end.
            if (dataAppendType == DataAppendType.AppendEnd)
            {
                if (series.Points.Count > 1)
                {
                    copyPoint.Time = series.Points[series.Points.Count - 1].XValue;

                    copyPoint.Value = series.Points[series.Points.Count - 1].YValues[0];

                    series.Points.RemoveAt(series.Points.Count - 1);

                    foreach (var basePoint in basePoints)
                    {
                        if (basePoint == null)
                            continue;

                        series.Points.AddXY(basePoint.Time, basePoint.Value);
                    }

                    series.Points.AddXY(copyPoint.Time, copyPoint.Value);
                }
            }
            else if (dataAppendType == DataAppendType.AppnendStart)
            {
                DataPointCollection tempDataPointCollection = series.Points;

                series.Points.Clear();

                series.Points.AddXY(tempDataPointCollection[0]);

                for (int i = 0; i < basePoints.Length; i++)
                {
                    if (basePoints[i] == null)
                        continue;

                    series.Points.AddXY(basePoints[i].Time, basePoints[i].Value);
                }

                for (int i = 1; series.Points.Count < 2000; i++)
                {
                    series.Points.AddXY(tempDataPointCollection[i]);
                }

                if (tempDataPointCollection.Count > 1)
                    series.Points.AddXY(tempDataPointCollection[tempDataPointCollection.Count - 1]);
            }
            else if (dataAppendType == DataAppendType.FreshData)
            {
                // FreshData empties the series and adds each non-null point while tracking the Y
                // extremes and the largest time.
                series.ClearPoints();

                for (int i = 0; i < basePoints.Length; i++)
                {
                    if (basePoints[i] == null)
                        continue;

                    series.Points.AddXY(basePoints[i].Time, basePoints[i].Value);

                    if (basePoints[i].Value < minY)
                        minY = basePoints[i].Value;

                    if (basePoints[i].Value > maxY)
                        maxY = basePoints[i].Value;

                    if (basePoints[i].Time > curMax)
                        curMax = basePoints[i].Time;
                }
            }

            if (PlotHelper.IsLiveUpdate)
            {
                var dArea =
               (BaseChart.ChartAreas.FindByName(_displaySeriesData[channel].Name) as
                EvsaDex.ChartAreas.BaseChartArea);
                if (dArea != null)
                {
                    dArea.SetY2AxisMinMax(channel, minY, maxY);
                }
            }
            series.Points.ResumeUpdates();

            return curMax;
        }
        #endregion

        #region Events handling

        /// <summary>
        /// Fills the control with the chart, leaving a one pixel strip at the top; a zero or
        /// negative height gives the chart height 0.
        /// </summary>
        private void FensaVio_SizeChanged(object sender, System.EventArgs e)
        {
            BaseChart.Left = 0;

            BaseChart.Top = 1;

            BaseChart.Width = this.Width;

            if (this.Height > 0)
                BaseChart.Height = this.Height - 1;
            else
                BaseChart.Height = 0;
        }

        /// <summary>
        /// Moves the time window with the horizontal scroll bar; the window width is ten intervals.
        /// An increment makes the old right edge sit a quarter into the new window: with 0..25 and
        /// interval 2.5 the new window is 18.75..43.75; a decrement moves back by three quarters.
        /// The result is clamped to the stored data range before refreshing.
        /// </summary>
        private void axisScrollBar_Scroll(object sender, EnhancedScrollEventArgs e)
        {
            axisScrollBar.Invalidate();

            switch (e.Type)
            {

                case ScrollEventType.SmallIncrement:
                case ScrollEventType.LargeIncrement:
                    // AxisXMinimum is set first from the old maximum; the next line still adds to
                    // the unchanged maximum, so the width stays ten intervals.
                    AxisXMinimum = AxisXMaximum - (0.25 * AxisXInteval * 10.0);
                    AxisXMaximum += 0.75 * AxisXInteval * 10.0;
                    break;
                case ScrollEventType.SmallDecrement:
                case ScrollEventType.LargeDecrement:
                    AxisXMinimum -= 0.75 * AxisXInteval * 10.0;
                    AxisXMaximum = AxisXMinimum + AxisXInteval * 10.0;
                    break;
                case ScrollEventType.Last:
                    AxisXMinimum = _dataStore.MaxTime - AxisXInteval * 10.0;
                    AxisXMaximum = _dataStore.MaxTime;
                    break;
                case ScrollEventType.First:
                    AxisXMinimum = _dataStore.MinTime;
                    AxisXMaximum = _dataStore.MinTime + AxisXInteval * 10.0;

                    break;
                // While dragging, the thumb value is taken as the left edge of the window.
                case ScrollEventType.ThumbTrack:
                    AxisXMinimum = Convert.ToDouble(axisScrollBar.Value);
                    AxisXMaximum = Convert.ToDouble(axisScrollBar.Value) + (10.0 * AxisXInteval);
                    break;


            }

            // A window past the end of data is pulled back to end at MaxTime; a window before the
            // start is then moved to begin at MinTime.
            if (AxisXMaximum > _dataStore.MaxTime)
            {
                AxisXMinimum = _dataStore.MaxTime - 10.0 * AxisXInteval;
                AxisXMaximum = _dataStore.MaxTime;
            }

            if (AxisXMinimum < _dataStore.MinTime)
            {
                AxisXMinimum = _dataStore.MinTime;
                AxisXMaximum = AxisXMinimum + 10.0 * AxisXInteval;
            }



            RefreshView(AxisXMinimum, AxisXMaximum);
        }

        /// <summary>
        /// Scrolls the packet list. Outside live update, when the scroll ends on a row that is not
        /// loaded, the store's fetch event is raised and the UI thread polls Ispacketsread every 2
        /// ms for up to about 1000 polls. The range is then capped to msgfinalIndex minus visible
        /// rows once more than 15 messages are known.
        /// </summary>
        private void scrollBar_Scroll(object sender, EnhancedScrollEventArgs e)
        {
            BaseChart.Invalidate();
            this.Cursor = Cursors.WaitCursor;
            var start = Convert.ToInt32(scrollBar.Value);

            if (!PlotHelper.IsLiveUpdate && !_dataStore.PacketData.ContainsKey(start) && e.Type == ScrollEventType.EndScroll)
            {
                if (_dataStore.PDmessagefetchEvent != null)
                    _dataStore.PDmessagefetchEvent(null, start);

                var count = 0;
                while (!Ispacketsread)
                {
                    Thread.Sleep(2);
                    if (count > 1000)
                        break;
                    count++;
                }
            }

            if ((!PlotHelper.IsLiveUpdate) && (scrollBar.Maximum > msgfinalIndex - TotalRows) && msgfinalIndex > 15)
            {
                scrollBar.Maximum = msgfinalIndex - TotalRows;
                this.Cursor = Cursors.Default;
            }
            this.Cursor = Cursors.Default;
        }
        /// <summary>
        /// Tooltip shows the current X interval.
        /// </summary>
        private void AxisScrollBar_ToolTipNeeded(object sender, TooltipNeededEventArgs e)
        {
            e.ToolTip = string.Format("Axis X Interval = {0}", AxisXInteval);
        }

        /// <summary>
        /// Re-lays out the splitter, packet scroll bar and control panel. A real resize puts the
        /// splitter at 45 percent of the chart height; a call with null sender, as from the
        /// splitter drag, keeps its position. The scroll bar height is the whole rows in pixels and
        /// the panel sits below the splitter.
        /// </summary>
        private void BaseChart_SizeChanged(object sender, System.EventArgs e)
        {
            if (sender != null)
            {
                splitterBar.Top = Convert.ToInt32(BaseChart.Height * 0.45f);

                splitterBar.HeightPercentage = (float)splitterBar.Top / (float)BaseChart.Height;

            }
            splitterBar.Left = 1;

            splitterBar.Width = this.Width;

            splitterBar.Height = 3;

            scrollBar.Left = BaseChart.Right - scrollBar.Width;

            scrollBar.Top = HeaderHeight + 1;

            scrollBar.Height = TotalRows * HeightOfRow;

            ChartControlPanel.Left = 1;

            ChartControlPanel.Width = 80;

            ChartControlPanel.Top = splitterBar.Bottom + 1;

            ArrangeCharts();

            Redraw();

        }

        #endregion

        #region Public methods

        /// <summary>
        /// Searches by the series' Channel value rather than by dictionary key and returns the
        /// first match or null.
        /// </summary>
        public IDisplaySeries GetDisplaySeries(int channelNo)
        {
            foreach (KeyValuePair<int, IDisplaySeries> item in _displaySeriesData)
            {
                if ((int)item.Value.Channel.Value == channelNo)
                {
                    return item.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Forwards to the store; the directory and the file name are passed separately.
        /// </summary>
        public void SaveTrace(string strDir, string strFilename)
        {
            _dataStore.SaveTrace(strDir, strFilename);

        }
        /// <summary>
        /// Loads a trace without a dialog and redraws it over its full range. Unlike the load
        /// handler, live update is left on afterwards.
        /// </summary>
        public void ReloadSavedTrace (String Filename)
        {
            string pddata = "";
            bool isFullPackets = false;
            _dataStore.LoadTrace(Filename, out pddata, out isFullPackets);
            Resetplot(_dataStore.GetChannelData);
            AxisXMinimum = _dataStore.MinTime;
            AxisXMaximum = _dataStore.MaxTime;
            _lCCLinepktInd = isFullPackets ? _dataStore.PacketData.Count : msgfinalIndex;
            PlotHelper.IsLiveUpdate = true;
            RefreshView(AxisXMinimum, AxisXMaximum);
        }

        /// <summary>
        /// Forwards to the store's CloseFileSteamer.
        /// </summary>
        public void CloseBufferFiles()
        {
            _dataStore.CloseFileSteamer();
        }
        /// <summary>
        /// Builds one DisplaySeries per channel, with colours from the channel tables and the
        /// display name used for both the series and the area, which Merge relies on to find series
        /// by area name. The chart is rebuilt without clearing the store and the scale is set to
        /// 10. Channels outside 0 to 39 have no colour entry, so the dictionary lookup throws for
        /// them.
        /// </summary>
        public void Resetplot(List<int> _measurementChannels)
        {
            var displaySeriesData = new List<IDisplaySeries>();

            InitializeChannelDisplayColors();

            foreach (var channelNumber in _measurementChannels)
            {
                var series = new DisplaySeries();

                series.ChannelNumber = channelNumber;

                series.Channel = (LSADC_Channel)channelNumber;

                series.ChartAreaBackColor = _channelBackground[channelNumber];

                series.ChartAreaName = GetChannelDisplayName(channelNumber);

                series.Name = GetChannelDisplayName(channelNumber);

                series.DisplayColor = _channelColor[channelNumber];

                series.YAxisLabelStyleFormat = GetLabelFormat(channelNumber);

                displaySeriesData.Add(series);
            }

            InitializeChart(displaySeriesData, _dataStore.MinTime,_dataStore.MaxTime,false);
            SetScaleSize(10);
        }
        /// <summary>
        /// Recreates both colour tables: distinct entries for channels 0 to 17, then the same
        /// colours for 18 to 39. Backgrounds use alpha 5, so they are barely tinted.
        /// </summary>
        public void InitializeChannelDisplayColors()
        {
            _channelBackground = new Dictionary<int, Color>();
            _channelColor = new Dictionary<int, Color>();
            _channelBackground[0] = Color.FromArgb(5, Color.LightCyan);
            _channelColor[0] = Color.GreenYellow;
            _channelBackground[1] = Color.FromArgb(5, Color.LightCyan);
            _channelColor[1] = Color.GreenYellow;
            _channelBackground[2] = Color.FromArgb(5, Color.LightCoral);
            _channelColor[2] = Color.GreenYellow;
            _channelBackground[3] = Color.FromArgb(5, Color.LightCoral);
            _channelColor[3] = Color.Red;
            _channelBackground[4] = Color.FromArgb(5, Color.LightCoral);
            _channelColor[4] = Color.Pink;
            _channelBackground[5] = Color.FromArgb(5, Color.LightCyan);
            _channelColor[5] = Color.Orange;
            _channelBackground[6] = Color.FromArgb(5, Color.LightCoral);
            _channelColor[6] = Color.Green;
            _channelBackground[7] = Color.FromArgb(5, Color.LightCyan);
            _channelColor[7] = Color.Blue;
            _channelBackground[8] = Color.FromArgb(5, Color.LightCoral);
            _channelColor[8] = Color.Yellow;
            _channelBackground[9] = Color.FromArgb(5, Color.LightCyan);
            _channelColor[9] = Color.GreenYellow;
            _channelBackground[10] = Color.FromArgb(5, Color.LightCyan);
            _channelColor[10] = Color.GreenYellow;
            _channelBackground[11] = Color.FromArgb(5, Color.LightCoral);
            _channelColor[11] = Color.GreenYellow;
            _channelBackground[12] = Color.FromArgb(5, Color.LightCoral);
            _channelColor[12] = Color.Red;
            _channelBackground[13] = Color.FromArgb(5, Color.LightCoral);
            _channelColor[13] = Color.Pink;
            _channelBackground[14] = Color.FromArgb(5, Color.LightCyan);
            _channelColor[14] = Color.Orange;
            _channelBackground[15] = Color.FromArgb(5, Color.LightCoral);
            _channelColor[15] = Color.Green;
            _channelBackground[16] = Color.FromArgb(5, Color.LightCyan);
            _channelColor[16] = Color.Blue;
            _channelBackground[17] = Color.FromArgb(5, Color.LightCoral);
            _channelColor[17] = Color.Yellow;
            for (int i = 18; i < 40; i++)
            {
                _channelBackground[i] = Color.FromArgb(5, Color.LightCoral);
                _channelColor[i] = Color.Yellow;
            }
        }

        /// <summary>
        /// Maps channel numbers 0 to 14 and 40 to display names; these names also serve as chart
        /// area, series and menu item names. Other numbers give " Error" with a leading space.
        /// </summary>
        public string GetChannelDisplayName(int channel)
        {
            string displayName = "NA";
            switch (channel)
            {
                case 0: displayName = "Vbus_A_1";
                    break;
                case 1: displayName = "CC2_A_1";
                    break;
                case 2: displayName = "CC1_A_1";
                    break;
                case 3: displayName = "VBUS_1";
                    break;
                case 4: displayName = "CC2_1";
                    break;
                case 5: displayName = "CC1_1";
                    break;
                case 6: displayName = "DP_1";
                    break;
                case 7: displayName = "DM_1";
                    break;
                case 8: displayName = "DP_A_1";
                    break;
                case 9: displayName = "Vbus_A_2";
                    break;
                case 10: displayName = "CC2_A_2";
                    break;
                case 11: displayName = "CC1_A_2";
                    break;
                case 12: displayName = "Vbus_2";
                    break;
                case 13: displayName = "CC2_2";
                    break;
                case 14: displayName = "CC1_2";
                    break;
                case 40: displayName = "CC_NA";
                    break;
                default: displayName = " Error";
                    break;
            }
            return displayName;
        }

        /// <summary>
        /// Picks the Y2 label format per channel: "{0.0}A" for 0, 1, 2 and 8 to 11, "{0.0}V" for 3
        /// to 7, 12 to 14 and 40, and " {0.0}" otherwise.
        /// </summary>
        public string GetLabelFormat(int channel)
        {
            string labelFormat = "NA";
            switch (channel)
            {
                case 0:
                case 1:
                case 2:
                case 8:
                case 9:
                case 10:
                case 11:
                    labelFormat = "{0.0}A";
                    break;
                case 3:
                case 4:
                case 5:
                case 12:
                case 13:
                case 14:
                    labelFormat = "{0.0}V";
                    break;
                case 6:
                case 7:
                case 40:
                    labelFormat = "{0.0}V";
                    break;
                default:
                    labelFormat = " {0.0}";
                    break;
            }
            return labelFormat;
        }

        /// <summary>
        /// Removes the smallest keys, which in a SortedDictionary are the oldest packets, until the
        /// count equals the cap; for example 1,000,250 packets lose 250.
        /// </summary>
        private void ClearCClinemsgsinQueue()
        {
            var removeCount = _dataStore.PacketData.Count - iCclineAddpktFeq;

            for (int i = 0; i < removeCount; i++)
                _dataStore.PacketData.Remove(_dataStore.PacketData.Keys.First());
        }

        /// <summary>
        /// Copies the current delegate into the store; handlers added to PDmessagefetchevent
        /// afterwards are not seen by the store until this runs again.
        /// </summary>
        public void updateEvents()
        {
            _dataStore.PDmessagefetchEvent = PDmessagefetchevent;
        }

        /// <summary>
        /// Disposes the designer container; child controls are disposed by the base UserControl.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the context menu starts with the separator and the two marker items,
        /// which ClearContextMenu keeps as the fixed last three, and the packet scroll bar starts
        /// disabled until packets arrive.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.BaseChart = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.MarkerXItem = new System.Windows.Forms.ToolStripMenuItem();
            this.MarkerOItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ChartControlPanel = new EvsaDex.CustomControls.ChartControlPanel();
            this.splitterBar = new EvsaDex.CustomControls.SplitterBar();
            this.axisScrollBar = new global::FensaVio.ScrollBarEnhanced();
            this.scrollBar = new global::FensaVio.ScrollBarEnhanced();
            ((System.ComponentModel.ISupportInitialize)(this.BaseChart)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // BaseChart
            // 
            this.BaseChart.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.BaseChart.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(31)))), ((int)(((byte)(31)))));
            this.BaseChart.BorderlineColor = System.Drawing.Color.Maroon;
            this.BaseChart.BorderlineDashStyle = System.Windows.Forms.DataVisualization.Charting.ChartDashStyle.Solid;
            this.BaseChart.BorderlineWidth = 0;
            this.BaseChart.Location = new System.Drawing.Point(0, 0);
            this.BaseChart.Margin = new System.Windows.Forms.Padding(0);
            this.BaseChart.Name = "BaseChart";
            this.BaseChart.Size = new System.Drawing.Size(777, 432);
            this.BaseChart.TabIndex = 0;
            this.BaseChart.Text = "chart1";
            this.BaseChart.SelectionRangeChanging += new System.EventHandler<System.Windows.Forms.DataVisualization.Charting.CursorEventArgs>(this.BaseChart_SelectionRangeChanging);
            this.BaseChart.SelectionRangeChanged += new System.EventHandler<System.Windows.Forms.DataVisualization.Charting.CursorEventArgs>(this.BaseChart_SelectionRangeChanged);
            this.BaseChart.PostPaint += new System.EventHandler<System.Windows.Forms.DataVisualization.Charting.ChartPaintEventArgs>(this.BaseChart_PostPaint);
            this.BaseChart.AnnotationSelectionChanged += new System.EventHandler(this.BaseChart_AnnotationSelectionChanged);
            this.BaseChart.AnnotationPositionChanged += new System.EventHandler(this.BaseChart_AnnotationPositionChanged);
            this.BaseChart.AnnotationPositionChanging += new System.EventHandler<System.Windows.Forms.DataVisualization.Charting.AnnotationPositionChangingEventArgs>(this.BaseChart_AnnotationPositionChanging);
            this.BaseChart.SizeChanged += new System.EventHandler(this.BaseChart_SizeChanged);
            this.BaseChart.Paint += new System.Windows.Forms.PaintEventHandler(this.BaseChart_Paint);
            this.BaseChart.MouseDown += new System.Windows.Forms.MouseEventHandler(this.BaseChart_MouseDown);
            this.BaseChart.MouseMove += new System.Windows.Forms.MouseEventHandler(this.BaseChart_MouseMove);
            this.BaseChart.MouseUp += new System.Windows.Forms.MouseEventHandler(this.BaseChart_MouseUp);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator1,
            this.MarkerXItem,
            this.MarkerOItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.ShowCheckMargin = true;
            this.contextMenuStrip1.Size = new System.Drawing.Size(233, 86);
            this.contextMenuStrip1.Text = "Channels";
            this.contextMenuStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStrip1_ItemClicked);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(229, 6);
            // 
            // MarkerXItem
            // 
            this.MarkerXItem.Name = "MarkerXItem";
            this.MarkerXItem.Size = new System.Drawing.Size(232, 24);
            this.MarkerXItem.Text = "Set Marker X";
            this.MarkerXItem.Click += new System.EventHandler(this.MarkerXItem_Click);
            // 
            // MarkerOItem
            // 
            this.MarkerOItem.Name = "MarkerOItem";
            this.MarkerOItem.Size = new System.Drawing.Size(232, 24);
            this.MarkerOItem.Text = "Set Marker O";
            this.MarkerOItem.Click += new System.EventHandler(this.MarkerOItem_Click);
            // 
            // ChartControlPanel
            // 
            this.ChartControlPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(31)))), ((int)(((byte)(31)))));
            this.ChartControlPanel.Location = new System.Drawing.Point(65, 44);
            this.ChartControlPanel.Name = "ChartControlPanel";
            this.ChartControlPanel.Size = new System.Drawing.Size(110, 454);
            this.ChartControlPanel.TabIndex = 2;
            // 
            // splitterBar
            // 
            this.splitterBar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(48)))), ((int)(((byte)(48)))), ((int)(((byte)(48)))));
            this.splitterBar.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.splitterBar.HeightPercentage = 45F;
            this.splitterBar.Location = new System.Drawing.Point(324, 58);
            this.splitterBar.Name = "splitterBar";
            this.splitterBar.Size = new System.Drawing.Size(150, 4);
            this.splitterBar.TabIndex = 5;
            // 
            // axisScrollBar
            // 
            this.axisScrollBar.Cursor = System.Windows.Forms.Cursors.Hand;
            this.axisScrollBar.LargeChange = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.axisScrollBar.Location = new System.Drawing.Point(286, 283);
            this.axisScrollBar.Maximum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.axisScrollBar.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.axisScrollBar.MinimumSize = new System.Drawing.Size(63, 0);
            this.axisScrollBar.Name = "axisScrollBar";
            this.axisScrollBar.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.axisScrollBar.ShowTooltipOnMouseMove = true;
            this.axisScrollBar.Size = new System.Drawing.Size(150, 21);
            this.axisScrollBar.SmallChange = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.axisScrollBar.TabIndex = 6;
            this.axisScrollBar.Value = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.axisScrollBar.Scroll += new System.EventHandler<EvsaDex.EventArgs.EnhancedScrollEventArgs>(this.axisScrollBar_Scroll);
            // 
            // scrollBar
            // 
            this.scrollBar.Cursor = System.Windows.Forms.Cursors.Hand;
            this.scrollBar.Enabled = false;
            this.scrollBar.LargeChange = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.scrollBar.Location = new System.Drawing.Point(542, 151);
            this.scrollBar.Maximum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.scrollBar.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.scrollBar.Name = "scrollBar";
            this.scrollBar.RepeatRate = 1;
            this.scrollBar.Size = new System.Drawing.Size(21, 150);
            this.scrollBar.SmallChange = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.scrollBar.TabIndex = 7;
            this.scrollBar.Value = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.scrollBar.Scroll += new System.EventHandler<EvsaDex.EventArgs.EnhancedScrollEventArgs>(this.scrollBar_Scroll);
            // 
            // FensaVio
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(31)))), ((int)(((byte)(31)))), ((int)(((byte)(31)))));
            this.Controls.Add(this.scrollBar);
            this.Controls.Add(this.axisScrollBar);
            this.Controls.Add(this.splitterBar);
            this.Controls.Add(this.ChartControlPanel);
            this.Controls.Add(this.BaseChart);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "FensaVio";
            this.Size = new System.Drawing.Size(777, 432);
            this.SizeChanged += new System.EventHandler(this.FensaVio_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.BaseChart)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #region Mouse events
        /// <summary>
        /// Right click remembers the point for marker placement and opens the menu there. A left
        /// click in ZoomOut mode zooms out the same way as the panel button. In Pan mode, a press
        /// on the plotting area starts a drag by storing the axis value under the mouse as the
        /// selection start.
        /// </summary>
        void BaseChart_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                _mouseDownPoint = e.Location;
                contextMenuStrip1.Show(e.Location);
            }

            if (e.Button == MouseButtons.Left)
                if (_chartMode == ChartMode.ZoomOut)
                {
                    if (!PlotHelper.IsLiveUpdate)
                    {
                        ZoomOut();
                    }
                    else
                    {
                        var tempXAxisMin = AxisXMinimum;

                        var tempXAxisMax = AxisXMaximum;

                        // Live update zoom out: the left edge is halved and clamped at 0, the
                        // right edge grows by 4 percent, and the whole width becomes the interval.
                        tempXAxisMin = tempXAxisMin - tempXAxisMin * 0.5;

                        if (tempXAxisMin <= 0.0d)
                            tempXAxisMin = 0;

                        tempXAxisMax = tempXAxisMax + tempXAxisMax * 0.04;



                        var scale = tempXAxisMax - tempXAxisMin;

                        SetScaleSize(scale);

                        AxisXMinimum = tempXAxisMin;

                        AxisXMaximum = tempXAxisMax;

                        AxisXInteval = scale;
                        RefreshView(tempXAxisMin, tempXAxisMax);
                    }
                }

            // Presses outside the plotting elements, including on annotations, do not start a pan.
            if (!MouseOnPlottingArea(e.X, e.Y))
                return;

            if (_chartMode != ChartMode.Pan)
                return;

            Cursor = Cursor;

            Cursor = _chartMode == ChartMode.Pan ? LoadCursorFromResource("hand_down") : Cursor;

            _mouseDown = true;

            _layoutChartArea.CursorX.SelectionStart = _layoutChartArea.AxisX.PixelPositionToValue(e.Location.X);

            _layoutChartArea.CursorX.SelectionEnd = _layoutChartArea.CursorX.SelectionStart;
        }

        /// <summary>
        /// Ends any pan drag and sets the cursor back to the pan cursor, or to a hand outside Pan
        /// mode.
        /// </summary>
        void BaseChart_MouseUp(object sender, MouseEventArgs e)
        {
            _mouseDown = false;

            Cursor = _chartMode == ChartMode.Pan ? LoadCursorFromResource("Pan") : Cursors.Hand;
        }

        /// <summary>
        /// While a pan drag is active and the horizontal scroll bar is shown, shifts the window by
        /// the difference between the anchor time and the time under the mouse. For example anchor
        /// 10 with the mouse now over 12 gives -2, moving the window 2 s earlier; the scroll thumb
        /// moves by the same amount.
        /// </summary>
        void BaseChart_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_mouseDown)
                return;

            if (_chartMode == ChartMode.Pan && axisScrollBar.Visible)
            {
                var chartStart = 0.0d;

                chartStart = _layoutChartArea.AxisX.PixelPositionToValue(e.Location.X);

                var delta = -chartStart + _layoutChartArea.CursorX.SelectionStart;

                AxisXMinimum += delta;

                AxisXMaximum += delta;

                axisScrollBar.Value += Convert.ToDecimal(delta);

                RefreshView(AxisXMinimum, AxisXMaximum);
            }
        }

        /// <summary>
        /// Classifies the hit-test result: plot, axis, grid, data point and legend elements count
        /// as the plotting area; nothing, titles, scroll bar parts, annotations and any unlisted
        /// type do not.
        /// </summary>
        bool MouseOnPlottingArea(int xCoor, int yCoor)
        {
            var result = BaseChart.HitTest(xCoor, yCoor);

            switch (result.ChartElementType)
            {
                #region Invalid element types

                case ChartElementType.Nothing:

                case ChartElementType.Title:

                case ChartElementType.ScrollBarThumbTracker:

                case ChartElementType.ScrollBarSmallDecrement:

                case ChartElementType.ScrollBarSmallIncrement:

                case ChartElementType.ScrollBarLargeDecrement:

                case ChartElementType.ScrollBarLargeIncrement:

                case ChartElementType.ScrollBarZoomReset:

                case ChartElementType.Annotation:

                    return false;

                #endregion Invalid element types

                #region Valid element types

                case ChartElementType.PlottingArea:

                case ChartElementType.Axis:

                case ChartElementType.TickMarks:

                case ChartElementType.Gridlines:

                case ChartElementType.StripLines:

                case ChartElementType.AxisLabelImage:

                case ChartElementType.AxisLabels:

                case ChartElementType.AxisTitle:

                case ChartElementType.DataPoint:

                case ChartElementType.DataPointLabel:

                case ChartElementType.LegendArea:

                case ChartElementType.LegendTitle:

                case ChartElementType.LegendHeader:

                case ChartElementType.LegendItem:

                    return true;

                    #endregion Valid element types
            }

            return false;
        }
        #endregion

        #region Zoom functionality
        /// <summary>
        /// Selection limits from the layout area's cursor; -1 means no selection, so a real
        /// selection edge at exactly -1 is treated as none.
        /// </summary>
        private double _selectionStart = -1.0d;

        private double _selectionEnd = -1.0d;

        /// <summary>
        /// Records the selection while it is being dragged; SelectionRangeChanged uses the last
        /// values.
        /// </summary>
        private void BaseChart_SelectionRangeChanging(object sender, CursorEventArgs e)
        {
            _selectionStart = e.NewSelectionStart;

            _selectionEnd = e.NewSelectionEnd;
        }

        /// <summary>
        /// Zooms to the selected range once the user releases: the limits are ordered, ten
        /// intervals are set across them, and the scroll bar covers the data with its thumb at the
        /// selection's end. For example 12.3 to 4.1 becomes 4.1..12.3 with interval 0.82. The
        /// selection is always cleared afterwards, and at maximum zoom only a message is shown.
        /// </summary>
        private void BaseChart_SelectionRangeChanged(object sender, CursorEventArgs e)
        {
            try
            {
                if (!IsChartreachedMaxZoom)
                {
                    if (_selectionStart.Equals(-1.0d) || _selectionEnd.Equals(-1.0d))
                        return;

                    if (_selectionStart.Equals(_selectionEnd))
                        return;

                    // With no stored data the selection is dropped without zooming.
                    if (_dataStore.MinTime == 0.0d && _dataStore.MaxTime == 0.0d)
                    {
                        ResetSelection();
                        return;
                    }

                    if (_selectionStart > _selectionEnd)
                    {
                        var temp = _selectionStart;
                        _selectionStart = _selectionEnd;
                        _selectionEnd = temp;
                    }

                    var interval = Math.Round(((_selectionEnd - _selectionStart) / 10), 6);

                    AxisXMinimum = _selectionStart;

                    AxisXMaximum = _selectionEnd;

                    AxisXInteval = (interval);

                    SetScaleSize(interval * 10);

                    RefreshView(_selectionStart, _selectionEnd);

                    axisScrollBar.Minimum = Convert.ToDecimal(_dataStore.MinTime);

                    axisScrollBar.Maximum = Convert.ToDecimal(_dataStore.MaxTime);

                    axisScrollBar.SmallChange = Convert.ToDecimal(interval * 10);

                    axisScrollBar.LargeChange = Convert.ToDecimal(interval * 10);

                    axisScrollBar.Value = Convert.ToDecimal(_selectionEnd);
                }
                else
                    MessageBox.Show("Plot reached Maximum Zoom!", "BRIVATRA_USB_C2_Plot", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                ResetSelection();

                _layoutChartArea.ResetCursorSelection();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(AppFrameWork.DebugModeType.Information,
                                                                                                "PLOT:: Selection Range changed ::" + ex.ToString());
            }
        }

        /// <summary>
        /// Clears both the stored limits and the layout cursor selection so the next drag starts
        /// fresh.
        /// </summary>
        private void ResetSelection()
        {
            _selectionStart = -1.0d;

            _selectionEnd = -1.0d;

            _layoutChartArea.CursorX.SelectionStart = _selectionStart;

            _layoutChartArea.CursorX.SelectionEnd = _selectionEnd;
        }
        #endregion
    }
}
