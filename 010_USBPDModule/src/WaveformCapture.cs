using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using AppFrameWork;
using TestCaseHelper;

namespace USB_PDModule
{
    /// <summary>
    /// Draws the LSADC channels read during a test into a PNG beside the test's report and
    /// records it as the test's waveform image (PDTestResult.WaveformImgLoc).
    /// </summary>
    public class WaveformCapture
    {
        private const int ImageWidth = 1000;
        private const int ImageHeight = 450;
        private const int Margin = 50;
        private static readonly Color[] TraceColors = { Color.Blue, Color.Red, Color.Green, Color.DarkOrange, Color.Purple, Color.Brown, Color.Teal, Color.Black };

        /// <summary>
        /// Reads each channel from dStartTimeSec to dStopTimeSec (0 and 0: the whole capture) and
        /// plots it between dMinVolt and dMaxVolt (0 and 0: the range of the samples). bReserved is
        /// passed as false by every caller and changes nothing. Returns false when nothing was
        /// drawn; errors are logged.
        /// </summary>
        public bool Capture_WaveformImg(TestCaseDetails testObj, bool bReserved, double dStartTimeSec, double dStopTimeSec,
            double dMinVolt, double dMaxVolt, List<LSADC_Channel> channels)
        {
            try
            {
                if (testObj == null || channels == null || channels.Count == 0)
                    return false;

                double interval = dStopTimeSec > dStartTimeSec ? dStopTimeSec - dStartTimeSec : 0;
                var traces = new List<KeyValuePair<LSADC_Channel, List<double>>>();
                double actualStart = dStartTimeSec, actualStop = dStopTimeSec;
                foreach (LSADC_Channel channel in channels)
                {
                    List<double> samples = FWAppObj.FWHost.RTDataManager.GetSamples((int)channel, dStartTimeSec, interval, out actualStart, out actualStop);
                    if (samples != null && samples.Count > 1)
                        traces.Add(new KeyValuePair<LSADC_Channel, List<double>>(channel, samples));
                }
                if (traces.Count == 0)
                    return false;

                if (dMaxVolt <= dMinVolt)
                {
                    dMinVolt = double.MaxValue;
                    dMaxVolt = double.MinValue;
                    foreach (var trace in traces)
                        foreach (double v in trace.Value)
                        {
                            dMinVolt = Math.Min(dMinVolt, v);
                            dMaxVolt = Math.Max(dMaxVolt, v);
                        }
                    if (dMaxVolt <= dMinVolt)
                        dMaxVolt = dMinVolt + 1;
                }

                string folder = string.IsNullOrEmpty(ModuleHelper.Current_MOIFolder) ? Path.GetTempPath() : ModuleHelper.Current_MOIFolder;
                Directory.CreateDirectory(folder);
                string fileName = Path.Combine(folder, testObj.TestId + "_Waveform.png");

                using (Bitmap bmp = new Bitmap(ImageWidth, ImageHeight))
                using (Graphics g = Graphics.FromImage(bmp))
                using (Font font = new Font(FontFamily.GenericSansSerif, 9))
                {
                    g.Clear(Color.White);
                    Rectangle plot = new Rectangle(Margin, Margin / 2, ImageWidth - 2 * Margin, ImageHeight - 2 * Margin);
                    g.DrawRectangle(Pens.Gray, plot);
                    g.DrawString(dMaxVolt.ToString("0.###") + " V", font, Brushes.Black, 2, plot.Top);
                    g.DrawString(dMinVolt.ToString("0.###") + " V", font, Brushes.Black, 2, plot.Bottom - 12);
                    g.DrawString(actualStart.ToString("0.######") + " s", font, Brushes.Black, plot.Left, plot.Bottom + 4);
                    g.DrawString(actualStop.ToString("0.######") + " s", font, Brushes.Black, plot.Right - 80, plot.Bottom + 4);

                    for (int t = 0; t < traces.Count; t++)
                    {
                        List<double> samples = traces[t].Value;
                        PointF[] points = new PointF[samples.Count];
                        for (int i = 0; i < samples.Count; i++)
                        {
                            double y = Math.Max(dMinVolt, Math.Min(dMaxVolt, samples[i]));
                            points[i] = new PointF(plot.Left + (float)i * plot.Width / (samples.Count - 1),
                                plot.Bottom - (float)((y - dMinVolt) / (dMaxVolt - dMinVolt) * plot.Height));
                        }
                        using (Pen pen = new Pen(TraceColors[t % TraceColors.Length]))
                        {
                            g.DrawLines(pen, points);
                            g.DrawString(traces[t].Key.DeclaredName(), font, pen.Brush, plot.Left + 5 + 160 * t, plot.Bottom + 20);
                        }
                    }
                    bmp.Save(fileName, ImageFormat.Png);
                }
                testObj.TestResultObject.WaveformImgLoc = fileName;
                return true;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Error, "WaveformCapture : Capture_WaveformImg() - ", ex);
                return false;
            }
        }
    }
}
