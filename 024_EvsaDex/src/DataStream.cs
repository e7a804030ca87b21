using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.IO;
using EvsaDex.DataPoints;
using System.Diagnostics;

namespace EvsaDex 
{
    /// <summary>
    /// The Input sample interval is N
    /// </summary>
    [Serializable]
    public class DataStream:IDisposable
    {
        /// <summary>
        /// This buffer stores the raw data which is uploaded at the clock tick rate of input
        /// Since this buffer is large ( 1M points ) it will be stored in the disk. 
        /// Adding data is still fast. 
        /// </summary>
        public FileBuffer m_Buffer0;
        /// <summary>
        /// This buffer stores the raw data which is uploaded at the clock tick rate of input
        /// Size is 500k 
        /// </summary>
        public MemoryBuffer m_Buffer1;
        /// <summary>
        /// This buffer stores the raw data which is uploaded at the clock tick rate of input
        /// Size is 50K
        /// </summary>
        public MemoryBuffer m_Buffer2;
        /// <summary>
        /// This buffer stores the raw data which is uploaded at the clock tick rate of input
        /// Size is 500k 
        /// </summary>
        public MemoryBuffer m_Buffer3;


        /// <summary>
        /// The long representation of when the frist point was received
        /// </summary>
        public double StartTime
        {
            get
            {
                return m_StartTime * CLOCK_TICK_TIME;
            }
            set
            {
                m_StartTime = value;
                long st = (long)m_StartTime;
                m_Buffer0.StartTime = st;
                m_Buffer1.StartTime = st;
                m_Buffer2.StartTime = st;
                m_Buffer3.StartTime = st;
            }
        }
        /// <summary>
        /// The long representation of when the laet point was received in this datastream
        /// </summary>
        public double EndTime
        {
            get
            {
                return m_Buffer0.EndTime;
            }
        }
        /// <summary>
        /// Offset to be added to the raw values
        /// </summary>
        public double Offset { get => m_Offset; set => m_Offset = value; }
        /// <summary>
        /// gradient or the voltage multiplier
        /// </summary>
        public double Gradient { get => m_Gradient; set => m_Gradient = value; }

        /// <summary>
        /// How many points are there in this datastream
        /// </summary>
        public int NumberOfPoints = 0;
        /// <summary>
        /// This is fixed for LSADC. The clock tick time in seconds
        /// </summary>
        private double CLOCK_TICK_TIME = 0.00000001;
        /// <summary>
        /// Size of the raw values buffer
        /// </summary>
        int m_L0SIZE = 1000000;
        /// <summary>
        /// Size of the sub sampled buffer
        /// </summary>
        int m_L1SIZE = 500000;
        /// <summary>
        /// Size of the sub sampled buffer
        /// </summary>
        int m_L2SIZE = 50000;
        /// <summary>
        /// This is the size of the buffer used to suport the waveform real time
        /// </summary>
        int m_L3SIZE = 2000;
        /// <summary>
        /// How many rawvlaues are considered as a single display point in m_Buffer1
        /// </summary>
        public double SampleIntervel = 1;
        /// <summary>
        /// The long representation of when the frist point was received
        /// </summary>
        double m_StartTime = 0;
        /// <summary>
        /// The Directory to store the raw files
        /// </summary>
        readonly string m_FileDirectory = @"C:\BRIVATRA\BRIVATRA-USB_PD_C2\SignalFiles";
        /// <summary>
        /// The file name of this data buffer
        /// </summary>
        string m_name = "";
        /// <summary>
        /// The offset stores the ADC values that get added to the display value
        /// </summary>
        double m_Offset;
        /// <summary>
        /// The Gradient stores the division facor to be used to get the display values
        /// </summary>
        double m_Gradient;
        /// <summary>
        /// Stores Previously displayed points. 
        /// </summary>
        List<BasePoint> m_PreviousDisplayPoints;
        /// <summary>
        /// The start time used for caching the display series
        /// </summary>
        double m_PreviousStartTime = 0;
        /// <summary>
        /// the end time used for the cached display series. 
        /// </summary>
        double m_PreviousEndTime = 0;
        /// <summary>
        /// Create a DataStream object to store raw_data trace 
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="l0Size"></param>
        /// <param name="l1Size"></param>
        /// <param name="l2Size"></param>
        /// <param name="dir"></param>
        public DataStream(string fileName, int l0Size = 500000,int l1Size = 1000000, int l2Size = 50000 ,string dir = null)
        {
            if (dir != null)
                m_FileDirectory= dir;
            string traceFileName = m_FileDirectory + @"\" + fileName;
            m_name = fileName;
            m_L0SIZE = l0Size;
            m_L1SIZE = l1Size;
            m_L2SIZE = l2Size;
            m_Buffer0 = new FileBuffer(traceFileName,l0Size);
            m_Buffer1 = new MemoryBuffer(m_L1SIZE);
            m_Buffer2 = new MemoryBuffer(m_L2SIZE);
            m_Buffer3 = new MemoryBuffer(m_L3SIZE);
            m_PreviousDisplayPoints = new List<BasePoint>();
        }

        public void DumpValues(string name)
        {
        }
        /// <summary>
        /// Get the display series padded around the requested time window
        /// </summary>
        /// <param name="inStartTime"></param>
        /// <param name="inEndTime"></param>
        /// <param name="numberOfPoints"></param>
        /// <returns></returns>
        public List<BasePoint> GetPaddedDisplaySeries(double inStartTime, double inEndTime, int numberOfPoints)
        {
            List<BasePoint> returningList = new List<BasePoint>();
            if (inStartTime > inEndTime )
                return returningList;

            double startTime = m_Buffer0.StartTime * CLOCK_TICK_TIME;
            double endTime = m_Buffer0.EndTime * CLOCK_TICK_TIME;
            int requestedPointsFromFileBuffer = numberOfPoints;

            int startIndex = 0;
            int endIndex = numberOfPoints;

            // Padding is only recomputed when the request differs from the full stored range; a
            // request for exactly the stored range uses numberOfPoints unchanged with no padding.
            if (startTime != inStartTime || endTime != inEndTime)
            {
                double delT = (inEndTime - inStartTime);
                double rate = numberOfPoints / delT;
                // padTime reduces to delT, since rate is numberOfPoints/delT. The window is
                // therefore widened by one full window width on each side, e.g. a 2 s window
                // becomes 6 s before clamping to the stored range.
                double padTime = numberOfPoints / rate;

                // Both padded bounds are clamped to m_Buffer0's range. startIndex and endIndex are
                // computed from them but not used further in this method.
                startTime = (inStartTime - padTime > m_Buffer0.StartTime * CLOCK_TICK_TIME) ? (inStartTime - padTime) : m_Buffer0.StartTime * CLOCK_TICK_TIME;
                endTime = (inEndTime + padTime < m_Buffer0.EndTime * CLOCK_TICK_TIME) ? inEndTime + padTime : m_Buffer0.EndTime * CLOCK_TICK_TIME;
                requestedPointsFromFileBuffer = (int)((endTime -startTime) * rate);
                startIndex = (int)((inStartTime - startTime) * rate);
                endIndex = (int)((endTime - startTime) * rate); 
            }
            ShortDisplayChunk disp = new ShortDisplayChunk();
            // Conversion to clock ticks happens before the lookup because m_Buffer0 takes tick
            // counts, while m_Buffer2 and m_Buffer1 are given the double times directly.
            long startLongTime = (long)(startTime / CLOCK_TICK_TIME);
            long endLongTime = (long)(endTime / CLOCK_TICK_TIME);
            long reqSampleInt = 0;
            // Buffers are tried coarsest first: m_Buffer2, then m_Buffer1, and only when both
            // return an empty chunk is the file-backed m_Buffer0 read.
            disp = m_Buffer2.GetDisplaySeries(startTime, endTime, requestedPointsFromFileBuffer, reqSampleInt);
            if (disp.DisplayDataChunk.Count == 0)
            {
                disp = m_Buffer1.GetDisplaySeries(startTime, endTime, requestedPointsFromFileBuffer, reqSampleInt);
                if (disp.DisplayDataChunk.Count == 0)
                {
                    disp = m_Buffer0.GetDisplaySeries(startLongTime, endLongTime, requestedPointsFromFileBuffer);
                }
            }
            // A single returned value is dropped, because at least two are needed to space points
            // across the chunk's time span.
            if (disp.DisplayDataChunk.Count > 1)
            {
                double sTime = disp.StartLongTime * CLOCK_TICK_TIME;
                double eTime = (disp.EndLongTime) * CLOCK_TICK_TIME;
                // The spacing is the chunk span divided by the value count, e.g. 0.01 s over 200
                // values gives 0.00005 s per point.
                double clokcsInOneSample = (eTime - sTime) / disp.DisplayDataChunk.Count;
                for (int i = 0; i < disp.DisplayDataChunk.Count; i++)
                {
                    double data = 0;
                    // A zero Gradient skips the division so the value is only offset. Any NaN or
                    // infinity that still results is replaced by 0 so the plot never receives it.
                    if (Gradient != 0)
                        data = (double)(disp.DisplayDataChunk[i] / Gradient - Offset);
                    else
                        data = (double)(disp.DisplayDataChunk[i] - Offset);
                    if (double.IsNaN(data) || double.IsInfinity(data))
                        data = 0;

                    double timeOfPoint = sTime + (clokcsInOneSample * i);
                    returningList.Add(new BasePoint(timeOfPoint, data));
                }
            }
            return returningList;
        }

        /// <summary>
        /// Get data for the display. The DataStream module automatically determine which buffer to use and return the data as a chunk
        /// Returned data points may not be the same as input numberOfPoints
        /// </summary>
        /// <param name="inStartTime"></param>
        /// <param name="inEndTime"></param>
        /// <param name="numberOfPoints"></param>
        /// <returns></returns>
        public List<BasePoint> GetDisplaySeries(double inStartTime, double inEndTime, int numberOfPoints)
        {
            double startTime = inStartTime;
            double endTime = inEndTime;
            long reqSampleInt = 0;
             
            List<BasePoint> returningList = new List<BasePoint>();
            if (inStartTime > inEndTime)
                return returningList;
            // The cache is reused only when the same window is requested twice in a row and it
            // holds at least 10000 points. In that case only the tail from the last cached time
            // onward is fetched, at the cached point spacing.
            if (m_PreviousStartTime == inStartTime && m_PreviousEndTime == inEndTime)
            {
                if (!(m_PreviousDisplayPoints.Count < 10000))
                {
                    Debug.Print  ("Data Stream DisplayPorts are there ");
                    returningList = m_PreviousDisplayPoints;
                    if (returningList.Count > 2)
                    {
                        double tickInterval = returningList[1].Time - returningList[0].Time;
                        reqSampleInt = (long)(tickInterval / CLOCK_TICK_TIME);
                        startTime = returningList[returningList.Count - 1].Time;
                        // EndTime already returns m_Buffer0's tick count, so this line scales it
                        // by CLOCK_TICK_TIME once more.
                        endTime = EndTime * CLOCK_TICK_TIME;
                        numberOfPoints = (int)(((endTime) - (startTime)) / tickInterval);
                    }
                    else
                    {
                        // This clears m_PreviousDisplayPoints itself, because returningList refers
                        // to the same list object.
                        returningList.Clear();
                    }

                }
                else
                {
                    m_PreviousDisplayPoints = new List<BasePoint>();
                }
            }
            // The window is stored before fetching, so the next identical call takes the cache
            // path even if this fetch returns nothing.
            m_PreviousStartTime = inStartTime;
            m_PreviousEndTime = inEndTime;
            ShortDisplayChunk disp = new ShortDisplayChunk();
            // EndTime is in ticks, so it is scaled to the caller's time units for the
            // comparison.
            if (endTime > EndTime * CLOCK_TICK_TIME)
                endTime = EndTime * CLOCK_TICK_TIME;

            long startLongTime = (long)(startTime / CLOCK_TICK_TIME);
            long endLongTime = (long)(endTime / CLOCK_TICK_TIME);
            disp = m_Buffer2.GetDisplaySeries(startTime, endTime, numberOfPoints, reqSampleInt);
            if (disp.DisplayDataChunk.Count == 0)
            {
                disp = m_Buffer1.GetDisplaySeries(startTime, endTime, numberOfPoints, reqSampleInt);
                if (disp.DisplayDataChunk.Count == 0)
                {
                    disp = m_Buffer0.GetDisplaySeries(startLongTime, endLongTime, numberOfPoints);
                }
            }
            if (disp.DisplayDataChunk.Count > 1)
            {
                double sTime = disp.StartLongTime * CLOCK_TICK_TIME;
                double eTime = (disp.EndLongTime) * CLOCK_TICK_TIME;
                double clokcsInOneSample = (eTime - sTime) / disp.DisplayDataChunk.Count;
                for (int i = 0; i < disp.DisplayDataChunk.Count; i++)
                {
                    double data = 0;
                    if (Gradient != 0)
                        data = (double)(disp.DisplayDataChunk[i] / Gradient - Offset);
                    else
                        data = (double)(disp.DisplayDataChunk[i] - Offset);
                    if (double.IsNaN(data) || double.IsInfinity(data))
                        data = 0;

                    double timeOfPoint = sTime + (clokcsInOneSample * i);
                    returningList.Add(new BasePoint(timeOfPoint, data));
                }
            }
            // The cache is replaced by whatever this call built, including an empty list.
            m_PreviousDisplayPoints = returningList;
            return returningList;
        }

        /// <summary>
        /// Get the display points with converted values and y-axis limits
        /// </summary>
        /// <param name="inStartTime"></param>
        /// <param name="inEndTime"></param>
        /// <param name="numberOfPoints"></param>
        /// <returns></returns>
        public ShortDisplayPoint GetDisplayPointsOffline(double inStartTime, double inEndTime, int numberOfPoints)
        {
            double startTime = inStartTime;
            double endTime = inEndTime;
            long reqSampleInt = 0;
            ShortDisplayPoint ret = new ShortDisplayPoint();
            List<BasePoint> returningList = new List<BasePoint>();
            if (inStartTime > inEndTime)
                return ret;
            // Same caching and fallback rules as GetDisplaySeries, but the result also carries raw
            // tick bounds and y-axis limits.
            if (m_PreviousStartTime == inStartTime && m_PreviousEndTime == inEndTime)
            {
                if (!(m_PreviousDisplayPoints.Count < 10000))
                {
                    Debug.Print("Data Stream DisplayPorts are there ");
                    returningList = m_PreviousDisplayPoints;
                    if (returningList.Count > 2)
                    {
                        double tickInterval = returningList[1].Time - returningList[0].Time;
                        reqSampleInt = (long)(tickInterval / CLOCK_TICK_TIME);
                        startTime = returningList[returningList.Count - 1].Time;
                        endTime = EndTime * CLOCK_TICK_TIME;
                        numberOfPoints = (int)(((endTime) - (startTime)) / tickInterval);
                    }
                    else
                    {
                        returningList.Clear();
                    }

                }
                else
                {
                    m_PreviousDisplayPoints = new List<BasePoint>();
                }
            }
            m_PreviousStartTime = inStartTime;
            m_PreviousEndTime = inEndTime;
            ShortDisplayChunk disp = new ShortDisplayChunk();
            if (endTime > EndTime * CLOCK_TICK_TIME)
                endTime = EndTime * CLOCK_TICK_TIME;

            long startLongTime = (long)(startTime / CLOCK_TICK_TIME);
            long endLongTime = (long)(endTime / CLOCK_TICK_TIME);

            disp = m_Buffer2.GetDisplaySeries(startTime, endTime, numberOfPoints, reqSampleInt);
            if (disp.DisplayDataChunk.Count == 0)
            {
                disp = m_Buffer1.GetDisplaySeries(startTime, endTime, numberOfPoints, reqSampleInt);
                if (disp.DisplayDataChunk.Count == 0)
                {
                    disp = m_Buffer0.GetDisplaySeries(startLongTime, endLongTime, numberOfPoints);
                }
            }
            if (disp.DisplayDataChunk.Count > 1)
            {
                double sTime = disp.StartLongTime * CLOCK_TICK_TIME;
                double eTime = (disp.EndLongTime) * CLOCK_TICK_TIME;
                double clokcsInOneSample = (eTime - sTime) / disp.DisplayDataChunk.Count;
                for (int i = 0; i < disp.DisplayDataChunk.Count; i++)
                {
                    double data = 0;
                    data = ConvertToNominalValues(disp.DisplayDataChunk[i]);
                    if (double.IsNaN(data) || double.IsInfinity(data))
                        data = 0;

                    double timeOfPoint = sTime + (clokcsInOneSample * i);
                    ret.DisplayDataChunk.Add(data);
                    returningList.Add(new BasePoint(timeOfPoint, data));
                }
                ret.AbsoluteStartTime = disp.StartLongTime;
                ret.StartDataLongTime = disp.StartLongTime;
                ret.EndDataLongTime = disp.EndLongTime;
                ret.AbsoluteEndTime = disp.EndLongTime;
                // A non-positive Gradient flips the sign of the conversion, so the raw maximum
                // maps to the lower bound; min and max are swapped to keep YaxisMin below
                // YaxisMax.
                if (Gradient > 0)
                {
                    // The y-limits always come from m_Buffer2, whichever buffer actually supplied
                    // the points.
                    ret.YaxisMax = (int)Math.Ceiling(ConvertToNominalValues (m_Buffer2.YAxisMax));
                    ret.YaxisMin = (int)Math.Floor(ConvertToNominalValues(m_Buffer2.YAxisMin));
                }
                else
                {
                    
                    ret.YaxisMin = (int)Math.Floor(ConvertToNominalValues(m_Buffer2.YAxisMax));
                    ret.YaxisMax = (int)Math.Ceiling(ConvertToNominalValues(m_Buffer2.YAxisMin));
                }
            }
            m_PreviousDisplayPoints = returningList;
            return ret;
        }
        /// <summary>
        /// This function is used for the real time. 
        /// </summary>
        /// <returns></returns>
        public ShortDisplayPoint GetDisplayPoints()
        {
            ShortDisplayPoint ret = new ShortDisplayPoint();
            ret.AbsoluteStartTime = m_Buffer3.StartTime;
            ret.StartDataLongTime = m_Buffer3.StartTime;
            ret.EndDataLongTime = m_Buffer3.EndTime;
            // The displayed end spans the full m_L3SIZE capacity, scaled by the sample interval
            // and half the multiplier, so the axis stays fixed while m_Buffer3 fills.
            ret.AbsoluteEndTime = m_Buffer3.StartTime 
                + (m_L3SIZE * m_Buffer3.SampleIntervel * (m_Buffer3.SampleMultiplier/2));
            if (Gradient > 0)
            {
                ret.YaxisMax = (int)Math.Ceiling(ConvertToNominalValues(m_Buffer3.YAxisMax));
                ret.YaxisMin = (int)Math.Floor(ConvertToNominalValues(m_Buffer3.YAxisMin));
            }
            else
            {
                ret.YaxisMin = (int)Math.Floor(ConvertToNominalValues(m_Buffer3.YAxisMax));
                ret.YaxisMax = (int)Math.Ceiling(ConvertToNominalValues(m_Buffer3.YAxisMin));
            }
            ShortDisplayChunk disp = m_Buffer3.GetDisplayPoints();
            if (disp.DisplayDataChunk.Count > 1)
            {
                double sTime = disp.StartLongTime * CLOCK_TICK_TIME;
                double eTime = (disp.EndLongTime) * CLOCK_TICK_TIME;
                double clokcsInOneSample = (eTime - sTime) / disp.DisplayDataChunk.Count;
                for (int i = 0; i < disp.DisplayDataChunk.Count; i++)
                {
                    double data = 0;
                    data = ConvertToNominalValues(disp.DisplayDataChunk[i]);
                    if (double.IsNaN(data) || double.IsInfinity(data))
                        data = 0;

                    // Only values are returned here; the computed point time is not stored.
                    double timeOfPoint = sTime + (clokcsInOneSample * i);
                    ret.DisplayDataChunk.Add(data);
                }
            }
            return ret;
        }

        /// <summary>
        /// Converts a raw value to display units as value / Gradient - Offset, or value - Offset
        /// when Gradient is 0, e.g. 1000 / 2 - 5 = 495.
        /// </summary>
        private double ConvertToNominalValues(short lsadcValue)
        {
            double ret;
            if (Gradient != 0)
                ret = (double)(lsadcValue / Gradient - Offset);
            else
                ret = (double)(lsadcValue - Offset);
            return ret;
        }

        /// <summary>
        /// Get the raw data value at a given time from fast directly from the FileBuffer
        /// </summary>
        /// <param name="time"> the time in clocks</param>
        /// <returns></returns>
        public double GetVoltageAtTime(double time)
        {
            // The time is converted to clock ticks so it can be indexed against m_Buffer0's
            // tick-based StartTime.
            long longTime = (long)(time / CLOCK_TICK_TIME);
            return ConvertToNominalValues(m_Buffer0.GetDataAtTime(longTime));
        }
        /// <summary>
        /// Get the approximate index from a given time.
        /// Assumes the file has  only one data point 
        /// </summary>
        /// <param name="time"> Time is in clocktick time </param>
        /// <returns></returns>
        public int GetIndexFromTime(double time)
        {
            long t = (long)(time / CLOCK_TICK_TIME);
            return m_Buffer0.GetIndexFromTime(t);
        }
        /// <summary>
        /// Add raw adcvalues to the buffers.
        /// </summary>
        /// <param name="newData"></param>
        /// <returns></returns>
        public bool AddData(List<short> newData, long sampleInterval)
        {
            bool ret = true;
            // All four buffers receive the same samples and interval in the same call, so their
            // time ranges move forward together.
            SampleIntervel = sampleInterval;
            m_Buffer0.AddData(newData, sampleInterval);
            m_Buffer1.AddData(newData, sampleInterval);
            m_Buffer2.AddData(newData, sampleInterval);
            m_Buffer3.AddData(newData, sampleInterval);

            return ret;
        }
        /// <summary>
        /// the filename of the raw file
        /// </summary>
        public string RawFileName
        {
            get
            {
                return m_Buffer0.FileName;
            }
            set
            {
                m_Buffer0.FileName = value;
            }
        }
        /// <summary>
        /// Load a trfile from the disk
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns> sucees is true, fail is false</returns>
        public bool LoadTrace(string fileName)
        {
            bool ret = false;
            if (File.Exists(fileName))
            {
                // Only the file buffer is reloaded; the in-memory buffers keep whatever they held
                // before.
                ret = m_Buffer0.LoadTrace(fileName);
            }
            return ret;
        }
        /// <summary>
        /// close the raw data file
        /// </summary>
        /// <returns></returns>
        public bool Close()
        {
            bool ret = true;
            // The display cache is reset so a reopened trace cannot return stale points for a
            // matching window.
            m_PreviousDisplayPoints.Clear();
            m_PreviousEndTime = 0;
            m_PreviousStartTime = 0;

            m_Buffer0.Close();
            return ret;
        }

        public void Dispose()
        {
            // Only the file buffer owns an unmanaged resource, so only it is closed here.
            m_Buffer0.Close();
            GC.SuppressFinalize(this);
        }
    }
}
