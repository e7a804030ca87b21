/*
 * Keeps a decimated waveform of 16-bit samples in a fixed-size array of min/max pairs, so extremes
 * survive while memory stays bounded. AddData folds each group of m_SampleMultiplier incoming
 * samples into one pair written in time order. When the array fills, OptimizeBuffer merges every
 * four slots into two and doubles the multiplier, so each slot then covers twice the time. Every
 * slot spans SampleIntervel * m_SampleMultiplier / 2 ticks, a figure that GetIndexFromTime,
 * GetTimeFromIndex, EndTime and GetDisplaySeries all share.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace EvsaDex
{
    [Serializable]
    public class MemoryBuffer
    {
        /// <summary>
        /// Only the first m_Length slots hold data, and they are written in min/max pairs.
        /// </summary>
        private short[] m_Buffer;
        private int m_Length = 0;
        private int BUFFER_SIZE = 100000;

        /// <summary>
        /// Ticks per raw sample; every AddData call replaces it with the interval it is given.
        /// </summary>
        public long SampleIntervel = 1;
        /// <summary>
        /// Starts at 2 and only ever doubles, so the halving in the time formulas is exact. At 2,
        /// each slot spans one raw sample interval.
        /// </summary>
        private long m_SampleMultiplier = 2; // the no of samples one sample represent (extremes)
        /// <summary>
        /// Extremes of the group being filled, with their positions in it. They persist between
        /// AddData calls, so one group can span several input blocks.
        /// </summary>
        private short m_Min = Int16.MaxValue;
        private short m_Max = Int16.MinValue;

        /// <summary>
        /// Overall extremes of everything stored, for the Y axis. They only widen and are never
        /// reset here.
        /// </summary>
        public short YAxisMin = Int16.MaxValue;
        public short YAxisMax = Int16.MinValue;
        private int m_MinIndex = 0;
        private int m_MaxIndex = 0;
        private int m_SampleCount = 0;
        /// <summary>
        /// Holds incoming samples only while fewer than m_SampleMultiplier have arrived. Once
        /// enough are present, every pending sample is consumed and any partial group lives on in
        /// m_SampleCount and the extremes.
        /// </summary>
        private List<short> m_InputBuffer = null;

        private double CLOCK_TICK_TIME = 0.00000001;

        public int Length
        {
            get
            {
                return m_Length;
                
            }
        }
        public long StartTime = 0;

        public long SampleMultiplier
        {
            get
            {
                return m_SampleMultiplier;
            }
        }

        /// <summary>
        /// With StartTime 1,000, 10 slots, interval 5 and multiplier 4, this gives 1,000 + 10*5*2 =
        /// 1,100 ticks.
        /// </summary>
        public long EndTime
        {
            get
            {
                return StartTime + m_Length * SampleIntervel * (m_SampleMultiplier / 2) ;
            }
        }

        public MemoryBuffer(int bufferSize = 1000000)
        {
            BUFFER_SIZE = bufferSize;
            m_Buffer = new short[BUFFER_SIZE];

            m_InputBuffer = new List<short>();
        }

        /// <summary>
        /// Fills the whole array with its own indexes and compresses it, leaving a known pattern:
        /// slots holding 0, 1, 2, 3 become 0, 3. Indexes above 32767 wrap when cast to short.
        /// </summary>
        public void ValidateBufferOptimization()
        {
            for (int n = 0; n < BUFFER_SIZE; ++n)
            {
                m_Buffer[n] = (short)n;
            }

            OptimizeBuffer();
        }

        /// <summary>
        /// Always returns true. Samples are queued until at least m_SampleMultiplier are pending,
        /// and then all of them are processed.
        /// </summary>
        public bool AddData(List<short> newData, long inSampleInterval)
        {
            bool rvalue = true;
            int cnt = 0;
            m_InputBuffer.AddRange(newData);
            SampleIntervel = inSampleInterval;

            if (m_InputBuffer.Count < m_SampleMultiplier)
                return rvalue;

            foreach (short val in m_InputBuffer)
            {
                // Space is made before the write, so the buffer halves as soon as it is full and
                // the next pair goes into the freed upper half.
                if (m_Length == BUFFER_SIZE)
                    OptimizeBuffer();

                if (m_SampleMultiplier == 1)
                {
                    m_Buffer[m_Length++] = val;
                }
                else
                {
                    // A sample count of zero starts a new group, seeding both extremes with its
                    // first sample.
                    if (m_Min > val || m_SampleCount == 0)
                    {
                        m_Min = val;
                        m_MinIndex = m_SampleCount;
                    }
                    if (m_Max < val || m_SampleCount == 0)
                    {
                        m_Max = val;
                        m_MaxIndex = m_SampleCount;
                    }
                    if (YAxisMin > m_Min)
                        YAxisMin = m_Min;
                    if (YAxisMax < m_Max)
                        YAxisMax = m_Max;

                    m_SampleCount++;

                    if (m_SampleCount == m_SampleMultiplier)
                    {
                        // The earlier of the two extremes is written first. The group 5, 9, 1, 4
                        // has its max 9 before its min 1, so 9 and then 1 are stored.
                        if (m_MinIndex > m_MaxIndex)
                        {
                            m_Buffer[m_Length++] = m_Max;
                            m_Buffer[m_Length++] = m_Min;
                        }
                        else
                        {
                            m_Buffer[m_Length++] = m_Min;                            
                            m_Buffer[m_Length++] = m_Max;
                        }

                        m_SampleCount = 0;
                    }
                }
                cnt++;

            }
            m_InputBuffer.RemoveRange(0, cnt);          

            return rvalue;
        }

        /// <summary>
        /// Merges each run of four slots, two stored pairs, into one pair at half the index, again
        /// keeping time order. Writing at j = i/2 never overtakes the reads at i, so the work
        /// happens in place: 3, 7, 2, 6 becomes 7, 2. Afterwards m_Length is half the capacity and
        /// the doubled multiplier makes each slot cover twice the time. Returns 0.
        /// </summary>
        public double OptimizeBuffer()
        {
            double readBuffIndx = 0;
            int hfLen = BUFFER_SIZE / 2;
            int i = 0;
            int minIndx = 0;
            int maxIndx = 0;

            // to store the min and max of 4 sample
            for (int j = 0; j < hfLen - 1; j += 2)
            {
                int k = i + 4;
                // These locals hide the fields of the same name, so the partial group state that
                // AddData keeps is not disturbed.
                short m_Min = m_Buffer[i];
                short m_Max = m_Buffer[i];
                minIndx = i;
                maxIndx = i;
                for (int l = i + 1; l < k; ++l)
                {
                    if (m_Min > m_Buffer[l])
                    {
                        m_Min = m_Buffer[l];
                        minIndx = l;
                    }
                    if (m_Max < m_Buffer[l])
                    {
                        m_Max = m_Buffer[l];
                        maxIndx = l;
                    }
                }
      
                if (minIndx > maxIndx)
                {
                    m_Buffer[j] = m_Max;
                    m_Buffer[j + 1] = m_Min;
                }
                else
                {
                    m_Buffer[j] = m_Min;
                    m_Buffer[j + 1] = m_Max;
                }
                if (YAxisMin > m_Min)
                    YAxisMin = m_Min;
                if (YAxisMax < m_Max)
                    YAxisMax = m_Max;
                i += 4;               
                
            }
            m_Length = hfLen;
            m_SampleMultiplier *= 2;
            return readBuffIndx;
        }

        /// <summary>
        /// StartTime 1,000 with interval 10 and multiplier 4 gives 20 ticks per slot, so time 1,250
        /// maps to slot 12. Times before StartTime give 0, and there is no upper bound.
        /// </summary>
        public int GetIndexFromTime(long time)
        {
            int n = -1;

            n = (int)((time - StartTime) / (SampleIntervel * (m_SampleMultiplier / 2)));
            return n < 0 ? 0 : n;
        }

        public long GetTimeFromIndex(int index)
        {
            long time = 0;
            
            // Evaluated left to right, index*interval*multiplier is formed before the division by
            // 2, which is exact because the multiplier is even.
            time = StartTime + index * SampleIntervel * m_SampleMultiplier / 2;

            return time;
        }

        /// <summary>
        /// Writes the stored slots one per line to a CSV named after fileName. File.CreateText
        /// throws if the debug folder does not exist.
        /// </summary>
        public void DumpBuffer(string fileName)
        {
            using (StreamWriter tempFile = File.CreateText(@"C:\Temp\Debug\" + fileName + ".csv"))
            {
                tempFile.WriteLine("Data , SampleRate = " + (SampleIntervel * m_SampleMultiplier) + ", Buffer Length =" + m_Length);
                tempFile.WriteLine();
                for (int i = 0; i < m_Length; i ++)
                    tempFile.WriteLine(m_Buffer[i].ToString());
            }
        }

        /// <summary>
        /// Converts the window from seconds to ticks, clips its end to EndTime and scales the
        /// requested point count by the share that remains. A window of 0 to 2 s over data ending
        /// at 1 s keeps half, so 1,000 points become 500. Returns an empty chunk for a reversed
        /// window, for fewer stored slots than points, or for indexes outside the stored range.
        /// </summary>
        public ShortDisplayChunk GetDisplaySeries(double newStartTime, double newEndTime, int numberOfPoints, long subSampleDurationPerPoint)
        {
            CLOCK_TICK_TIME = 0.00000001;
            Int64 tmp_startTime = (Int64)(newStartTime / CLOCK_TICK_TIME);
            Int64 tmp_endTime = (Int64)(newEndTime / CLOCK_TICK_TIME);
            Int64 tmpOrgEndtime = tmp_endTime;

            ShortDisplayChunk chunk = new ShortDisplayChunk();
            if (tmp_startTime > tmp_endTime)
                return chunk;

            if (tmp_endTime > EndTime)
            {
                tmp_endTime = EndTime;
            }

            //calulate the effective visible region to update the seconday point count
            double deffectivePercent = (((double)tmp_endTime - (double)tmp_startTime) / ((double)tmpOrgEndtime - (double)tmp_startTime));

            numberOfPoints = (int)(numberOfPoints * deffectivePercent);
            double timeDiff = tmp_endTime - tmp_startTime;

            int totalpoints = (int)(timeDiff / (SampleIntervel * m_SampleMultiplier / 2));

            if (totalpoints < numberOfPoints)
                return chunk;


            int startIndex = GetIndexFromTime(tmp_startTime);
            int endIndex = GetIndexFromTime(tmp_endTime);

            if (startIndex < 0 || endIndex > m_Length)
                return chunk;

            // Slots per output value: slots 0 to 10,000 for 500 points give 20, which is doubled
            // to a group of 40 slots because each group emits a min/max pair.
            double output_pt_sep = (double)(endIndex - startIndex) / (double)numberOfPoints;

            if (output_pt_sep < 1.0)
                output_pt_sep = 1.0;

            int mod = (int)Math.Floor(output_pt_sep);
            mod *= 2;

            // A fixed duration per point overrides the group size, and the result is never less
            // than 1. For example, 400 ticks with multiplier 4 and interval 10 give 800/40 = 20
            // slots.
            if(subSampleDurationPerPoint!=0)
            {
                mod = Math.Max(1, (int)((subSampleDurationPerPoint*2) / ((m_SampleMultiplier) * SampleIntervel)));
            }

            short actMin = 0;
            short actMax = 0;
            actMin = m_Buffer[startIndex];
            actMax = m_Buffer[startIndex];
            int minIndex = startIndex;
            int maxIndex = startIndex;
            long tmpStartTime = 0;

            tmpStartTime = GetTimeFromIndex(startIndex);
            chunk.StartLongTime = tmpStartTime;
            int tmpMod = 0;
            // Ticks covered by one group, used to advance the chunk's running end time.
            long tmppoint_Separation = (mod * SampleIntervel * m_SampleMultiplier / 2);
            for (int i = startIndex; i < endIndex; ++i)
            {
                short tval = 0;
                tval = m_Buffer[i];

                if (tval < actMin || tmpMod == 0)
                {
                    actMin = tval;
                    minIndex = i;
                }
                if (tval > actMax || tmpMod == 0)
                {
                    actMax = tval;
                    maxIndex = i;
                }

                tmpMod++;

                // A trailing run shorter than mod slots is never emitted, so EndLongTime marks the
                // end of the last full group.
                if (tmpMod == mod)
                {
                    if (minIndex > maxIndex)
                    {
                        chunk.DisplayDataChunk.Add(actMax);
                        chunk.DisplayDataChunk.Add(actMin);
                    }
                    else
                    {
                        chunk.DisplayDataChunk.Add(actMin);
                        chunk.DisplayDataChunk.Add(actMax);
                    }
                    tmpMod = 0;
                    tmpStartTime += tmppoint_Separation;
                }
            }
            chunk.EndLongTime = tmpStartTime;
            return chunk;
        }
        /// <summary>
        /// Copies every stored slot, with the full span from StartTime to EndTime.
        /// </summary>
        public ShortDisplayChunk GetDisplayPoints()
        {
            ShortDisplayChunk chunk = new ShortDisplayChunk()
            {
                StartLongTime = this.StartTime,
                EndLongTime = this.EndTime,
                DisplayDataChunk = new List<short>()
            };

            for (int i = 0; i < m_Length; i++)
            {
                chunk.DisplayDataChunk.Add(m_Buffer[i]);
            }

            return chunk;
        }
    }
}
