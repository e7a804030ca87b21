/*
 * Turns lists of sampled voltage and current values into a PNG line chart and returns a
 * ReportPictureData describing the saved file. Each CreateReportGraph call stores the points in
 * fields and spreads them evenly over the given time span. It then derives axis ranges and tick
 * intervals through ReportHelper and builds the chart in a fixed order: create chart, create area,
 * style axes, add area, draw series, save, reset. The axis fields are shared by both overloads, so
 * a value one call sets stays for the next unless recomputed. Any exception is logged and leaves
 * the result null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms.DataVisualization.Charting;
using System.Linq;
using AppFrameWork;

namespace SelvaDex.ReportHelpers
{
    public class ReportGraph
    {
        /// <summary>
        /// Pixel size of the chart, also copied into each ReportPictureData. The constructor sets
        /// 850 by 500, and SetImageSize changes it.
        /// </summary>
        private int picWidth;
        private int picHeight;
        private string picPath;
        private string axisPtFontStyle;
        private string axisTitleFontStyle;
       
        /// <summary>
        /// Major tick intervals for the voltage, current and time axes. The first overload
        /// recomputes all three through FindIntervalPerUnit, whose fallback arguments equal these
        /// starting values, while the second recomputes only voltage and time.
        /// </summary>
        private double voltSUnit;
        private double curSUnit;
        private double timeSUnit;
        
        private float axisTitleFntSize;
        private float axisPtFntSize;

        /// <summary>
        /// Hold the latest call's data, with x as time, y as the primary series and y2 as the
        /// secondary one. Assignment stores references to the caller's lists, not copies.
        /// </summary>
        private List<double> xAxisPoints;
        private List<double> yAxisPoints;
        private List<double> x2AxisPoints;
        private List<double> y2AxisPoints;

        /// <summary>
        /// Axis bounds. The Y bounds are whole numbers widened by one unit on each side through
        /// FindAxisMin and FindAxisMax.
        /// </summary>
        private double dYAxisMin = 0;
        private double dYAxisMax = 0;
        private double dY2AxisMin = 0;
        private double dY2AxisMax = 0;
        private double dXAxisMin = 0;
        private double dXAxisMax = 0;

        /// <summary>
        /// Exist only while a chart is being built. ResetChart clears them after the image is
        /// saved, so each picture gets a new Chart.
        /// </summary>
        private Chart chart;
        private ChartArea chartArea;
        private ReportHelper reportHelper;

        public ReportGraph()
        {
            reportHelper = new ReportHelper();

            axisPtFontStyle = "Consolas";
            axisTitleFontStyle = "Arial";
            axisPtFntSize = 1.5F;
            axisTitleFntSize = 10.3F;
            picWidth = 850;
            picHeight = 500;
            timeSUnit = 0.5;
            voltSUnit = 1;
            curSUnit = 0.005;
        }
        /// <summary>
        /// Voltage points, when present, set the time axis and the primary Y axis, and current is
        /// added on the secondary axis. With only current points, the current becomes the primary
        /// series. Nothing is drawn or saved when both lists are null or empty, and the result is
        /// then null.
        /// </summary>
        public ReportPictureData CreateReportGraph(string testName, int pdoIndex, List<double> vltPoints, List<double> curPoints, double actualVoltStTime, double actualVoltSpTime, string picName)
        {
            ReportPictureData rpd = null;
            try
            {
                // Vbus Graph
                if (vltPoints?.Count > 0 || curPoints?.Count > 0)
                {
                    // Example: 100 voltage samples between 4.8 and 5.2 V over a 2 s span give x
                    // from 0 to 1.98 s. The Y range is 3 to 7 V (floor 4 minus 1, ceiling 6 plus
                    // 1), with a 0.4 V interval and a 0.198 s time interval.
                    if (vltPoints?.Count > 0)
                    {
                        yAxisPoints = vltPoints;
                        y2AxisPoints = curPoints;
                        double diffTime = actualVoltSpTime - actualVoltStTime;
                        xAxisPoints = reportHelper.GetXAxisPoints(yAxisPoints, diffTime);

                        dXAxisMin = xAxisPoints.Min();
                        dXAxisMax = xAxisPoints.Max();
                        dYAxisMin = reportHelper.FindAxisMin(yAxisPoints) - 1;
                        dYAxisMax = reportHelper.FindAxisMax(yAxisPoints) + 1;

                        // If curPoints is null, FindAxisMin and FindAxisMax log the error and
                        // return 0, so the secondary range becomes -1 to 1 with a 0.2 interval.
                        dY2AxisMin = reportHelper.FindAxisMin(y2AxisPoints) - 1;
                        dY2AxisMax = reportHelper.FindAxisMax(y2AxisPoints) + 1;

                        voltSUnit = reportHelper.FindIntervalPerUnit(dYAxisMin, dYAxisMax, 10, 1);
                        timeSUnit = reportHelper.FindIntervalPerUnit(dXAxisMin, dXAxisMax, 10, 0.5);
                        curSUnit = reportHelper.FindIntervalPerUnit(dY2AxisMin, dY2AxisMax, 10, 0.005);

                        // SetChartAxisStyle styles chartArea, so the area must exist first, and
                        // AddChartAreaToChart needs both chart and chartArea.
                        CreatChart();
                        CreateChartArea();
                        SetChartAxisStyle();
                        AddChartAreaToChart();

                        reportHelper.DrawReportGraph(chart, xAxisPoints, yAxisPoints, "SeriesOne", Color.Green, false);
                        if (curPoints?.Count > 0)
                        {
                            // The current series reuses the x points computed from the voltage
                            // count and is bound to the secondary Y axis.
                            reportHelper.DrawReportGraph(chart, xAxisPoints, y2AxisPoints, "SeriesTwo", Color.Red, true);
                        }

                        
                    }
                    else
                    {
                        // Without voltage data the time axis comes from the current count, and
                        // both Y ranges are taken from the current points. Here the x bounds go
                        // through FindAxisMin and FindAxisMax, so they are rounded outwards to
                        // whole seconds: 0 to 1.98 s becomes 0 to 2 s.
                        y2AxisPoints = curPoints;
                        double diffTime = actualVoltSpTime - actualVoltStTime;
                        xAxisPoints = reportHelper.GetXAxisPoints(y2AxisPoints, diffTime);

                        dXAxisMin = reportHelper.FindAxisMin(xAxisPoints);
                        dXAxisMax = reportHelper.FindAxisMax(xAxisPoints);
                        dYAxisMin = reportHelper.FindAxisMin(y2AxisPoints) - 1;
                        dYAxisMax = reportHelper.FindAxisMax(y2AxisPoints) + 1;

                        dY2AxisMin = reportHelper.FindAxisMin(y2AxisPoints) - 1;
                        dY2AxisMax = reportHelper.FindAxisMax(y2AxisPoints) + 1;

                        voltSUnit = reportHelper.FindIntervalPerUnit(dYAxisMin, dYAxisMax, 10, 1);
                        timeSUnit = reportHelper.FindIntervalPerUnit(dXAxisMin, dXAxisMax, 10, 0.5);
                        curSUnit = reportHelper.FindIntervalPerUnit(dY2AxisMin, dY2AxisMax, 10, 0.005);

                        CreatChart();
                        CreateChartArea();
                        SetChartAxisStyle();
                        AddChartAreaToChart();
                        reportHelper.DrawReportGraph(chart, xAxisPoints, y2AxisPoints, "SeriesOne", Color.Green, false);
                    }
                    // For testName "T1" and pdoIndex 2, the image goes to T1\T1_PDO_2.png under
                    // picPath. DeleteExistsPictures with the same name creates that subfolder.
                    string imgPath = reportHelper.GetReportFilePath(testName, pdoIndex);
                    reportHelper.SaveChartAsImage(chart, imgPath);

                    // picName may be empty, and GetReportData then titles the picture with the
                    // file name, T1_PDO_2 in the example above.
                    rpd = GetReportData(imgPath, testName, picName);
                    ResetChart();
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Errors, ex.StackTrace,DebLogIdentifier.Null);
            }
            return rpd;
        }
        /// <summary>
        /// The chart size set here is also the pixel size of the saved PNG.
        /// </summary>
        private void CreatChart()
        {
            chart = new Chart();
            chart.Size = new Size(picWidth, picHeight);
        }
        private void CreateChartArea()
        {
            chartArea = new ChartArea();
            chartArea.BackColor = Color.FromArgb(205, 205, 205);
        }
        private void ResetChart()
        {
            chart = null;
            chartArea = null;
        }
        private void SetChartAxisStyle()
        {
            // Values are already in seconds, volts and amps, so 1.5 is labelled "1.500s".
            // Volts and amps are shown unscaled the same way.
            reportHelper.SetAxisStyle(chartArea.AxisX, "Time(s)", "{0:0.000}s", dXAxisMin, dXAxisMax, Color.Blue, timeSUnit
                , axisPtFntSize, axisTitleFntSize, axisPtFontStyle, axisTitleFontStyle);

            reportHelper.SetAxisStyle(chartArea.AxisY, "Voltage(V)", "{0:0.00}V", dYAxisMin, dYAxisMax, Color.Green, voltSUnit
                , axisPtFntSize, axisTitleFntSize, axisPtFontStyle, axisTitleFontStyle);

            reportHelper.SetAxisStyle(chartArea.AxisY2, "Current (A)", "{0:0.0000}A", dY2AxisMin, dY2AxisMax, Color.Red, curSUnit
                , axisPtFntSize, axisTitleFntSize, axisPtFontStyle, axisTitleFontStyle);
        }
        private void AddChartAreaToChart()
        {
            chart.ChartAreas.Add(chartArea);
        }

        /// <summary>
        /// Description is the test name followed by " Report". Width and Height report the current
        /// image size fields, not values read from the file.
        /// </summary>
        private ReportPictureData GetReportData(string path, string test, string picName)
        {
            if (string.IsNullOrEmpty(picName))
            {
                string fileName = System.IO.Path.GetFileNameWithoutExtension(path);
                picName = fileName;
            }

            ReportPictureData rpd = new ReportPictureData()
            {
                Description = test + " Report",
                Location = path,
                Title = picName,
                Width = picWidth,
                Height = picHeight
            };
            return rpd;
        }
        /// <summary>
        /// Draws one series on the primary axis. It does not set dY2AxisMin, dY2AxisMax or
        /// curSUnit, so SetChartAxisStyle styles the secondary axis with the values left by an
        /// earlier call on this instance, or 0, 0 and 0.005 on a fresh one.
        /// </summary>
        public ReportPictureData CreateReportGraph(string testName, List<double> yAxisPoints, double xAxisStTime, double xAxisSpTime, string picName)
        {
            ReportPictureData rpd = null;
            try
            {
                // Vbus Graph
                if (yAxisPoints?.Count > 0 )
                {
                    
                        this.yAxisPoints = yAxisPoints;
                         double diffTime = xAxisSpTime - xAxisStTime;
                        xAxisPoints = reportHelper.GetXAxisPoints(this.yAxisPoints, diffTime);

                        dXAxisMin = xAxisPoints.Min();
                        dXAxisMax = xAxisPoints.Max();
                        dYAxisMin = reportHelper.FindAxisMin(this.yAxisPoints) - 1;
                        dYAxisMax = reportHelper.FindAxisMax(this.yAxisPoints) + 1;

                        

                        voltSUnit = reportHelper.FindIntervalPerUnit(dYAxisMin, dYAxisMax, 10, 1);
                        timeSUnit = reportHelper.FindIntervalPerUnit(dXAxisMin, dXAxisMax, 10, 0.5);
                        
                        

                        CreatChart();
                        CreateChartArea();
                        SetChartAxisStyle();
                        AddChartAreaToChart();
                        
                        reportHelper.DrawReportGraph(chart, xAxisPoints, this.yAxisPoints, "SeriesOne", Color.Green,false);


                }
                // This path has no subfolder: picName "P1" gives P1.png directly in picPath. It
                // runs even when yAxisPoints is empty and no chart was built here.
                // SaveChartAsImage writes only when chart is non-null, and a ReportPictureData is
                // returned either way.
                string imgPath = reportHelper.GetReportFilePath(picName);
                reportHelper.SaveChartAsImage(chart, imgPath);

                rpd = GetReportData(imgPath, testName, picName);
                ResetChart();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Errors, ex.StackTrace, DebLogIdentifier.Null);
            }
            return rpd;
        }

        /// <summary>
        /// The new size applies to charts built afterwards and to the Width and Height of later
        /// ReportPictureData.
        /// </summary>
        public void SetImageSize(int width, int height)
        {
            try
            {
                picWidth = width;
                picHeight = height;
            }catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(default(DebugModeType), System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.Null);
            }
        }
    }
}
