/*
 * Keeps a full X/Y sample series and a smaller display buffer for one InteractiveDataDisplay line
 * chart, and redraws the chart from that buffer. AddPoint adds new samples to both lists. The Plot
 * overloads and PlotByPoint refill the buffer with the latest points, with an X range or with a
 * strided index window. All of them end in the parameterless Plot, which downsamples the buffer to
 * at most 1000 points before drawing. The constructor sets only the chart, so chrtData must be
 * assigned before any other member is used.
 */
using InteractiveDataDisplay.WPF;
using System;
using System.Collections.Generic;

namespace PowerApp
{
    public class CLineGraph
    {
        public LineGraph lineChart { get; set; }
        public LineGraphData chrtData { get; set; }
        /// <summary>
        /// Reads and writes go straight to chrtData, so setting this shifts every X already held in
        /// chrtData.valX.
        /// </summary>
        public double CurrentGraphOffset { get => chrtData.CurrentGraphOffset; set => chrtData.CurrentGraphOffset = value; }
        public double CurrentGraphX { get; set; } = 0;
        private double _gOffset = 0;

        public CLineGraph(LineGraph mlineChart)
        {
            this.lineChart = mlineChart;
        }

        /// <summary>
        /// Writes to the console only when the sender's runtime type is exactly PlotBase; a
        /// subclass of it does not match.
        /// </summary>
        private void LineChart_PlotTransformChanged(object sender, System.EventArgs e)
        {
            if (sender.GetType() == typeof(PlotBase))
                Console.WriteLine("SEndoer" + sender.GetType()?.ToString());
        }
        public void ClearGraph()
        {
            CurrentGraphX = 0;
            // Each list is replaced with a new instance rather than cleared, so code still holding
            // an old list keeps its old contents.
            this.chrtData.valX = null;
            this.chrtData.valX = new List<double>();
            this.chrtData.valY = null;
            this.chrtData.valY = new List<double>();
            this.chrtData.Buffer_valX = null;
            this.chrtData.Buffer_valX = new List<double>();
            this.chrtData.Buffer_valY = null;
            this.chrtData.Buffer_valY = new List<double>();

            // Draws the empty series directly, without going through the downsampling Plot().
            this.lineChart.Plot(this.chrtData.valX, this.chrtData.valY);
        }
        /// <summary>
        /// Shows the most recent Point samples. With 5000 samples and Point 1000, startIndex is
        /// 4000 and indices 4000 to 4999 are copied. A Point at or above the count copies
        /// everything. A negative Point pushes startIndex past the end and leaves the buffer empty.
        /// </summary>
        public void Plot(int Point)
        {
            this.chrtData.Buffer_valX.Clear();
            this.chrtData.Buffer_valY.Clear();
            int startIndex = this.chrtData.valX.Count - Point;
            if (startIndex < 0)
            {
                startIndex = 0;
            }
            for (int k = startIndex; k < chrtData.valX.Count; k++)
            {
                // A failed copy, such as valY being shorter than valX, is logged and the loop
                // moves on, so the X and Y buffers can end up with different lengths.
                try
                {
                    this.chrtData.Buffer_valX.Add(chrtData.valX[k]);
                    this.chrtData.Buffer_valY.Add(chrtData.valY[k]);
                }
                catch (Exception ex)
                {
                    Logger.WriteLog("Graph", "RemoveGraph(string LineName)", ex.Message);
                }
            }
            Plot();
        }

        /// <summary>
        /// Buffers the samples whose X is after XStart, up to but not including the first X after
        /// XEnd. With valX [0,1,2,3,4,5], XStart 1 and XEnd 3, the indices are 2 and 4, so X values
        /// 2 and 3 are shown.
        /// </summary>
        public void Plot(int Factor, double XStart, double XEnd, int BufferLength = 1000)
        {
            // An empty series leaves both the buffer and the chart untouched.
            if (this.chrtData.valX.Count == 0)
            {
                return;
            }

            this.chrtData.Buffer_valX.Clear();
            this.chrtData.Buffer_valY.Clear();

            int xStartIndex = chrtData.valX.FindIndex(x => x > XStart);
            int xEndIndex = chrtData.valX.FindIndex(x => x > XEnd);

            // If no X is after XStart, the window starts at the first sample.
            if (xStartIndex < 0)
            {
                xStartIndex = 0;
            }
            // If no X is after XEnd, or the first X is already after it, the end becomes Count -
            // 1. GetRange stops before that index, so the last sample is left out.
            if (xEndIndex <= 0)
            {
                xEndIndex = chrtData.valX.Count - 1;
            }
            else
            {
                if (xEndIndex > chrtData.valX.Count)
                {
                    xEndIndex = chrtData.valX.Count - 1;
                }
            }

            // GetRange returns new lists, which replace the buffer lists cleared above.
            chrtData.Buffer_valX = chrtData.valX.GetRange(xStartIndex, xEndIndex - xStartIndex);
            chrtData.Buffer_valY = chrtData.valY.GetRange(xStartIndex, xEndIndex - xStartIndex);
            Plot();
        }
        /// <summary>
        /// Treats XStart as a sample index at the centre of a window of Length samples, spaced
        /// Factor apart when Factor is above 1. Returns the first X in the new buffer, or 0 after
        /// logging when anything throws, for example when an empty buffer makes Buffer_valX[0]
        /// fail. A first X of exactly 0 returns the same 0.
        /// </summary>
        public double PlotByPoint(int Factor, int XStart, int Length)
        {
            double bufferXAxisMin = 0;
            try
            {
                this.chrtData.Buffer_valX.Clear();
                this.chrtData.Buffer_valY.Clear();

                // Factor 1 copies a contiguous window. With 5000 samples, XStart 4900 and Length
                // 1000, the start moves to 4400 and Length is cut to 600, so indices 4400 to 4999
                // are used.
                if (Factor == 1)
                {
                    XStart = XStart - Length / 2;
                    if (XStart < 0) XStart = 0;
                    if (XStart + Length > chrtData.valX.Count)
                    {
                        Length = chrtData.valX.Count - XStart;
                    }
                    chrtData.Buffer_valX = chrtData.valX.GetRange(XStart, Length);
                    chrtData.Buffer_valY = chrtData.valY.GetRange(XStart, Length);
                }
                else
                {
                    // Otherwise the span widens to Length * Factor and every Factor-th sample is
                    // taken. Factor 4, Length 500 and XStart 3000 give a span of 2000 starting at
                    // 2000, and indices 2000, 2004, ... 3996 are taken, which is 500 points.
                    Length *= Factor;
                    XStart = XStart - Length / 2;
                    if (XStart < 0) XStart = 0;
                    if ((XStart + Length) > chrtData.valX.Count)
                    {
                        Length = chrtData.valX.Count - XStart;

                    }

                    // This loop runs up to XStart + Length, so the clamped Length limits it.
                    for (int m = XStart; m < XStart + Length; m = m + Factor)
                    {
                        this.chrtData.Buffer_valX.Add(chrtData.valX[m]);
                        this.chrtData.Buffer_valY.Add(chrtData.valY[m]);
                    }
                }
                Plot();
                bufferXAxisMin = chrtData.Buffer_valX[0];
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Graph", "PlotByPoint(int Factor, int XStart, int Length)", ex.Message);
                bufferXAxisMin = 0;
            }
            return bufferXAxisMin;

        }

        /// <summary>
        /// Counts samples with XStart &lt; X &lt; XEnd. Both ends are exclusive, and the full
        /// series is scanned, not the buffer.
        /// </summary>
        public int GetDataCount(double XStart, double XEnd)
        {
            int count = 0;
            for (int i = 0; i < chrtData.valX.Count; i++)
            {
                if (chrtData.valX[i] > XStart && chrtData.valX[i] < XEnd)
                {
                    count++;
                }
            }
            return count;
        }
        /// <summary>
        /// Largest-Triangle-Three-Buckets downsampling. The first and last points are kept, and the
        /// points between are split into threshold - 2 buckets. From each bucket it keeps the point
        /// that forms the largest triangle with the previously kept point and the average of the
        /// next bucket. Returns a two-item list, X then Y.
        /// </summary>
        public List<List<double>> DownsamplePoints(List<double> dataX, List<double> dataY, int threshold)
        {
            List<List<double>> xyLists = new List<List<double>>();
            // Number of data points in `data`
            var dataLength = dataX.Count;

            // If the data is the same size or smaller skip the rest of this function and return `data`
            if (threshold >= dataLength || threshold == 0)
            {
                // The input lists themselves are returned, not copies.
                xyLists.Add(dataX);
                xyLists.Add(dataY);
                return xyLists; // Nothing to do.
            }

            // We'll be adding data points to this array, ultimately we'll return this array
            // It will always be the same length as `threshold`
            List<double> downsampledX = new List<double>();
            List<double> downsampledY = new List<double>();

            // We are going to cut the data up into buckets according to the `threshold` defined
            // `bucketSize` specifies the size of these buckets in terms of data points per bucket
            double bucketSize = (double)(dataLength - 2) / (threshold - 2);

            // The array index for the point we will add to `downsampledData` in each bucket iteration
            var dataPointOffset = 0;

            double maxAreaPointX = 0;
            double maxAreaPointY = 0;
            var nextDataPointOffset = 0;

            // Always add the first point because it is essential!
            downsampledX.Add(dataX[dataPointOffset]);
            downsampledY.Add(dataY[dataPointOffset]);

            // Loop through all the buckets but the first and last ones.
            for (int i = 0; i < threshold - 2; i++)
            {

                // Calculate point average for next bucket
                double averageX = 0;
                double averageY = 0;

                // Calculate starting and ending point indexes for the next bucket
                int nextBucketStart = (int)(Math.Floor((i + 1) * bucketSize) + 1);
                int nextBucketEnd = (int)(Math.Floor((i + 2) * bucketSize) + 1);
                // Clamp endBorder not to exceed `dataLength`
                nextBucketEnd = nextBucketEnd < dataLength ? nextBucketEnd : dataLength;
                int averageRangeLength = nextBucketEnd - nextBucketStart;

                // Calculate point average for next bucket
                for (; nextBucketStart < nextBucketEnd; nextBucketStart++)
                {
                    averageX += dataX[nextBucketStart];
                    averageY += dataY[nextBucketStart];
                }
                averageX /= averageRangeLength;
                averageY /= averageRangeLength;

                // Get the range for this bucket
                int rangeOffs = (int)(Math.Floor((i + 0) * bucketSize) + 1);
                int rangeTo = (int)(Math.Floor((i + 1) * bucketSize) + 1);

                // Point A
                var pointAX = dataX[dataPointOffset];
                var pointAY = dataY[dataPointOffset];

                // Starting at -1 lets the first candidate win even when every area is 0, so each
                // bucket always adds one point.
                double maxArea = -1;
                for (; rangeOffs < rangeTo; rangeOffs++)
                {
                    // Calculate triangle area over three buckets
                    double area = Math.Abs((pointAX - averageX) * (dataY[rangeOffs] - pointAY) - (pointAX - dataX[rangeOffs]) * (averageY - pointAY)) * 0.5;
                    if (area > maxArea)
                    {
                        maxArea = area;
                        maxAreaPointX = dataX[rangeOffs];
                        maxAreaPointY = dataY[rangeOffs];
                        nextDataPointOffset = rangeOffs; // Next a is this b
                    }
                }

                downsampledX.Add(maxAreaPointX); // Pick this point from the bucket
                downsampledY.Add(maxAreaPointY); // Pick this point from the bucket

                dataPointOffset = nextDataPointOffset; // This a is the next a (chosen b)
            }

            downsampledX.Add(dataX[dataLength - 1]); // Always add last
            downsampledY.Add(dataY[dataLength - 1]); // Always add last
            xyLists.Add(downsampledX);
            xyLists.Add(downsampledY);

            return xyLists;

        }
        /// <summary>
        /// Every plotting path ends here. A buffer of 1000 points or fewer is drawn as is.
        /// </summary>
        public void Plot()
        {
            var dataList = DownsamplePoints(this.chrtData.Buffer_valX, this.chrtData.Buffer_valY, 1000);
            lineChart.Plot(dataList[0], dataList[1]);
        }

        /// <summary>
        /// Appends one sample, with X shifted by the current offset, to the full series, and also
        /// to the buffer unless AddBuffer is false. The chart is not redrawn until a Plot method
        /// runs.
        /// </summary>
        public void AddPoint(double X, double Y, bool AddBuffer = true)
        {
            int bufferLen = 1000;
            chrtData.valX.Add(X + chrtData.CurrentGraphOffset);
            chrtData.valY.Add(Y);

            if (AddBuffer)
            {
                chrtData.Buffer_valX.Add(X + chrtData.CurrentGraphOffset);
                chrtData.Buffer_valY.Add(Y);

                // Drops only one oldest point per call, so a buffer already larger than 1000 from
                // another Plot method stays that large.
                if (chrtData.Buffer_valX.Count > bufferLen)
                {
                    chrtData.Buffer_valX.RemoveAt(0);
                    chrtData.Buffer_valY.RemoveAt(0);
                }
            }

        }

    }
    /// <summary>
    /// Holds the full series, the display buffer and the X offset that CLineGraph applies to the
    /// full series.
    /// </summary>
    public class LineGraphData
    {
        /// <summary>
        /// Shifts every stored X by the change in offset and replaces valX with a new list. For
        /// example, valX [5] at offset 0 becomes [15] when 10 is set. Buffer_valX is not shifted.
        /// </summary>
        public double CurrentGraphOffset { get => _gOffset; set
            {
                double v = value - _gOffset;
                _gOffset = value;
                var lst = new List<double>();
                foreach (var d in valX)
                {
                    lst.Add(d + v);
                }
                valX = lst;
            } }
        private double _gOffset = 0;
        public List<double> valX { get; set; } = new List<double>();
        public List<double> valY { get; set; } = new List<double>();
        public List<double> Buffer_valX { get; set; } = new List<double>();
        public List<double> Buffer_valY { get; set; } = new List<double>();

    }
}
