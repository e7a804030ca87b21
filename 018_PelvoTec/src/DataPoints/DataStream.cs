using System;
using System.Collections.Generic;
using AppFrameWork;

namespace PelvoTec.DataPoints
{
    /// <summary>
    /// The samples of one ADC channel (in a FileBuffer) and the calibration that turns a raw value
    /// into a display value: value / Gradient - Offset. Times are in 10 ns clock ticks inside and in seconds outside.
    /// </summary>
    [Serializable]
    public class DataStream : IDisposable
    {
        const double CLOCK_TICK_TIME = 10e-9;
        const int LIVE_POINTS = 2000;
        public FileBuffer m_Buffer0;
        public int Channel;
        public double Offset { get; set; }
        public double Gradient { get; set; }

        public DataStream(string fileName, int channel)
        {
            m_Buffer0 = new FileBuffer(FWAppObj.FWHost.AppDataFolder + "SignalFiles\\" + fileName);
            Channel = channel;
        }

        /// <summary>
        /// Set in clock ticks, read in seconds.
        /// </summary>
        public double StartTime
        {
            get { return m_Buffer0.StartTime * CLOCK_TICK_TIME; }
            set { m_Buffer0.StartTime = (long)value; }
        }

        public double EndTime
        {
            get { return m_Buffer0.EndTime * CLOCK_TICK_TIME; }
        }

        public string RawFileName
        {
            get { return m_Buffer0.FileName; }
        }

        public bool AddData(List<ushort> newData, long sampleInterval)
        {
            m_Buffer0.AddData(newData, sampleInterval);
            return true;
        }

        double ConvertToNominalValues(ushort value)
        {
            double ret = Gradient != 0 ? value / Gradient - Offset : value - Offset;
            return (double.IsNaN(ret) || double.IsInfinity(ret)) ? 0 : ret;
        }

        /// <summary>
        /// Samples between the two times (seconds), every step-th one so that at most numberOfPoints remain.
        /// </summary>
        List<BasePoint> GetPoints(int startIndex, int endIndex, int numberOfPoints)
        {
            List<BasePoint> points = new List<BasePoint>();
            if (startIndex < 0)
                startIndex = 0;
            if (endIndex > m_Buffer0.Length)
                endIndex = m_Buffer0.Length;
            int count = endIndex - startIndex;
            if (count <= 0 || numberOfPoints <= 0)
                return points;
            int step = (count + numberOfPoints - 1) / numberOfPoints;
            ushort[] values = m_Buffer0.Read(startIndex, count);
            for (int i = 0; i < values.Length; i += step)
            {
                long tick = m_Buffer0.StartTime + (startIndex + i) * m_Buffer0.SampleInterval;
                points.Add(new BasePoint(tick * CLOCK_TICK_TIME, ConvertToNominalValues(values[i])));
            }
            return points;
        }

        int IndexOf(double timeInSeconds)
        {
            return m_Buffer0.GetIndexFromTime((long)(timeInSeconds / CLOCK_TICK_TIME));
        }

        public List<BasePoint> GetDisplaySeries(double inStartTime, double inEndTime, int numberOfPoints)
        {
            if (inStartTime > inEndTime)
                return new List<BasePoint>();
            return GetPoints(IndexOf(inStartTime), IndexOf(inEndTime) + 1, numberOfPoints);
        }

        ShortDisplayPoint ToDisplayPoint(List<BasePoint> points)
        {
            ShortDisplayPoint ret = new ShortDisplayPoint();
            if (points.Count == 0)
                return ret;
            double max = double.MinValue, min = double.MaxValue;
            foreach (BasePoint p in points)
            {
                ret.DisplayDataChunk.Add(p.Value);
                max = Math.Max(max, p.Value);
                min = Math.Min(min, p.Value);
            }
            ret.StartDataLongTime = ret.AbsoluteStartTime = (long)Math.Round(points[0].TimeStampInSeconds / CLOCK_TICK_TIME);
            ret.EndDataLongTime = ret.AbsoluteEndTime = (long)Math.Round(points[points.Count - 1].TimeStampInSeconds / CLOCK_TICK_TIME);
            ret.YaxisMax = (int)Math.Ceiling(max);
            ret.YaxisMin = (int)Math.Floor(min);
            return ret;
        }

        /// <summary>
        /// Display points of the window widened by its own width on each side (clamped to the stored samples),
        /// so the plot can pan without a new request.
        /// </summary>
        public ShortDisplayPoint GetPaddedDisplayPoints(double inStartTime, double inEndTime, int numberOfPoints)
        {
            if (inStartTime > inEndTime)
                return new ShortDisplayPoint();
            double padTime = inEndTime - inStartTime;
            int startIndex = IndexOf(inStartTime - padTime);
            int endIndex = IndexOf(inEndTime + padTime) + 1;
            return ToDisplayPoint(GetPoints(startIndex, endIndex, numberOfPoints * 3));
        }

        /// <summary>
        /// For the live plot: the latest samples.
        /// </summary>
        public ShortDisplayPoint GetDisplayPoints()
        {
            return ToDisplayPoint(GetPoints(m_Buffer0.Length - LIVE_POINTS, m_Buffer0.Length, LIVE_POINTS));
        }

        public double GetVoltageAtTime(double time)
        {
            ushort[] value = m_Buffer0.Read(IndexOf(time), 1);
            return value.Length > 0 ? ConvertToNominalValues(value[0]) : 0;
        }

        public bool LoadTrace(string fileName)
        {
            return System.IO.File.Exists(fileName) && m_Buffer0.LoadTrace(fileName);
        }

        public bool Close()
        {
            m_Buffer0.Close();
            return true;
        }

        public void Dispose()
        {
            m_Buffer0.Close();
        }
    }
}
