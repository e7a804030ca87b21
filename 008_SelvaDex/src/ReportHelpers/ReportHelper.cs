/*
 * Supplies chart and file helpers: axis bounds and tick intervals from sample lists, evenly spaced
 * time points, axis styling, line series, PNG paths under the app data folder's AppData subfolder,
 * saving, and text dumps of points. DeleteExistsPictures, both Find methods, FindIntervalPerUnit,
 * GetXAxisPoints and DrawReportGraph catch and log exceptions, returning 0 or null or drawing
 * nothing. The other methods let exceptions propagate.
 */
using AppFrameWork;
using SelvaDex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;

namespace SelvaDex.ReportHelpers
{
    public class ReportHelper
    {
        /// <summary>
        /// App data folder plus \AppData\, ending in a separator, so file names can be appended
        /// directly.
        /// </summary>
        private string picPath;
        public ReportHelper()
        {
            picPath = FWAppObj.FWHost.AppDataFolder + "\\AppData\\";
        }
        public ReportHelper(int width, int height)
        {
            picPath = FWAppObj.FWHost.AppDataFolder + "\\AppData\\";
        }
        /// <summary>
        /// Leaves an empty folder named directName under picPath: it is created if missing,
        /// otherwise its files are deleted and the folder is removed and recreated.
        /// Directory.Delete is not recursive, so a subfolder inside makes it fail; the error is
        /// logged, and the folder keeps its subfolders.
        /// </summary>
        public void DeleteExistsPictures(string directName)
        {
            try
            {
                string dirPath = picPath + "\\" + directName;
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
                else
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(dirPath);
                    foreach (FileInfo file in dirInfo.EnumerateFiles())
                    {
                        file.Delete();
                    }
                    if (Directory.Exists(dirPath))
                    {
                        Directory.Delete(dirPath);
                        Directory.CreateDirectory(dirPath);
                    }
                }
                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Errors, ex.StackTrace,DebLogIdentifier.Null);
            }
        }

        /// <summary>
        /// Rounds the smallest value down, so [4.8, 5.2] gives 4 and [-0.3] gives -1. An empty list
        /// gives 0, and a null list throws inside the try, is logged, and also gives 0.
        /// </summary>
        public double FindAxisMin(List<double> points)
        {
            double retVal = 0;
            try
            {
                if (points.Count > 0)
                {
                    double minVal = points.Min();
                    retVal = Math.Floor(minVal);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Errors, ex.StackTrace,DebLogIdentifier.Null);
            }
            return retVal;
        }
        /// <summary>
        /// Rounds the largest value up, so [4.8, 5.2] gives 6. Empty or null lists give 0, as in
        /// FindAxisMin.
        /// </summary>
        public double FindAxisMax(List<double> points)
        {
            double retVal = 0;
            try
            {
                if (points.Count > 0)
                {
                    double minVal = points.Max();
                    retVal = Math.Ceiling(minVal);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Errors, ex.StackTrace,DebLogIdentifier.Null);
            }
            return retVal;
        }
        /// <summary>
        /// Splits the range into unitDivisor steps when max is positive: min 3, max 7 and divisor
        /// 10 give 0.4, and a min equal to a positive max gives 0. For max 0 or below, defInterval
        /// is returned even if min is negative, so -5 to 0 gives the default.
        /// </summary>
        public double FindIntervalPerUnit(double min, double max, double unitDivisor = 10, double defInterval = 1)
        {
            double retVal = 0;
            try
            {
                if (max > 0)
                {
                    double diff = max - min;
                    retVal = diff / unitDivisor;
                }
                else
                {
                    retVal = defInterval;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Errors, ex.StackTrace,DebLogIdentifier.Null);
            }
            return retVal;
        }
        /// <summary>
        /// Spreads the samples evenly from 0 in steps of diffTime / count, so the last point falls
        /// one step short of diffTime: 4 points over 2 s give 0, 0.5, 1.0 and 1.5. Null or empty
        /// input returns null.
        /// </summary>
        public List<double> GetXAxisPoints(List<double> yPoints, double diffTime)
        {
            List<double> resultArr = null;
            try
            {
                if (yPoints?.Count > 0)
                {
                    resultArr = new List<double>();
                    double timePerUnit = (diffTime / yPoints.Count);
                    resultArr = Enumerable.Range(0, yPoints.Count).Select(x => x * (timePerUnit)).ToList();

                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Errors, ex.StackTrace,DebLogIdentifier.Null);
            }
            return resultArr;
        }
        /// <summary>
        /// Fixes the axis to the given minimum, maximum and interval instead of letting the chart
        /// scale it. Labels and title share axisColor.
        /// </summary>
        public void SetAxisStyle(Axis axis, string axisTitle, string axisLblFmt, double axisMin, double axisMax, System.Drawing.Color axisColor, double axisInterval, 
            float lblFntSize = 1.5F, float titleFntSize = 10.3F, string lblFont = "Consolas",string titleFont = "Arial")
        {
            axis.Title = axisTitle;
            axis.LabelStyle.Format = axisLblFmt;
            axis.MajorGrid.LineColor = System.Drawing.Color.LightGray;
            axis.LabelStyle.Font = new System.Drawing.Font(lblFont, lblFntSize);
            axis.LabelStyle.ForeColor = axisColor;
            axis.TitleForeColor = axisColor;
            axis.Minimum = axisMin;
            axis.Maximum = axisMax;
            axis.Interval = axisInterval;
            axis.TitleFont = new System.Drawing.Font(titleFont, titleFntSize);
        }

        /// <summary>
        /// Adds a FastLine series bound pairwise to the x and y lists, and isSec puts it on the
        /// secondary Y axis. Nothing is added if either list is null or empty. Series names must
        /// differ within one chart; ReportGraph uses SeriesOne and SeriesTwo.
        /// </summary>
        public void DrawReportGraph(Chart chart, List<double> xPoints, List<double> yPoints, string seriesName, System.Drawing.Color color, bool isSec)
        {
            try
            {
                if(yPoints?.Count > 0 && xPoints?.Count > 0)
                {
                    Series series = new Series();
                    series.Name = seriesName;
                    series.ChartType = SeriesChartType.FastLine;
                    series.XValueType = ChartValueType.Auto;
                    if (isSec)
                    {
                        series.YAxisType = AxisType.Secondary;
                    }
                    else
                    {
                        series.YAxisType = AxisType.Primary;
                    }
                    series.Color = color;
                    chart.Series.Add(series);
                    chart.Series[seriesName].Points.DataBindXY(xPoints, yPoints);
                }
                
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Errors, ex.StackTrace,DebLogIdentifier.Null);
            }
        }
        /// <summary>
        /// Builds picPath, then directory, then directory_PDO_i.png, so "T1" and 2 give
        /// ...\AppData\T1\T1_PDO_2.png.
        /// </summary>
        public string GetReportFilePath(string directory, int i)
        {
            string fileName = directory + "_PDO_" + i.ToString();
            return picPath + directory + "\\"+ fileName + ".png";
        }

        /// <summary>
        /// Places fileName.png directly in picPath, with no subfolder.
        /// </summary>
        public string GetReportFilePath(string fileName)
        {
            return picPath + "\\" + fileName + ".png";
        }
        /// <summary>
        /// Invalidate marks the chart for redraw before SaveImage renders it as PNG. A null chart
        /// is skipped without error.
        /// </summary>
        public void SaveChartAsImage(Chart chart, string imgPath)
        {
            if(chart != null)
            {
                chart.Invalidate();
                chart.SaveImage(imgPath, ChartImageFormat.Png);
            }
        }


        /// <summary>
        /// Appends one value per line, formatted with the current culture, to a file in the local
        /// application data folder, so repeated calls add to the same file. An empty list writes
        /// nothing, and a null list throws.
        /// </summary>
        public void WritePointsToTextFile(string fileName, List<double> points)
        {
            if (points.Count > 0)
            {
                string localApp = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string filePath = localApp + "\\" + fileName;
                using (StreamWriter sw = new StreamWriter(filePath, true))
                {
                    for (int i = 0; i < points.Count; i++)
                    {
                        sw.WriteLine(points[i].ToString());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Location is the PNG path and Width and Height are the pixel size ReportGraph used. Title
    /// defaults to the file name without extension.
    /// </summary>
    public class ReportPictureData
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

    }
}
