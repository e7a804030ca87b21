/*
 * Reduces a stream of raw short samples to a min/max envelope of chart points. Each call appends
 * its samples to a store kept across calls. Each full block of SubSampleRatio samples becomes two
 * points, holding the block's lowest and highest values in the order they occurred. Any remainder
 * stays in the store for the next call.
 */
using System.Collections.Generic;
using EvsaDex.DataPoints;
using AppFrameWork;

namespace EvsaDex.Plot
{
    public class TempDataHolder
    {
        public int SubSampleRatio = 20;
        public List<short> m_TempDataStore;

        public TempDataHolder()
        {
            m_TempDataStore = new List<short>();
        }

        /// <summary>
        /// Stores incoming samples temporarily and performs subsampling.
        /// </summary>
        public List<BasePoint> GetSubSampleBasePoint(List<short> data, long baseTime, long sampleInterval)
        {
            // Counted before the append, so this covers only the samples carried over from earlier
            // calls.
            int storeCount = m_TempDataStore.Count;
            List<BasePoint> filteredList = new List<BasePoint>();

            m_TempDataStore.AddRange(data);
            double timeForBaseTime = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(baseTime);
            double timeForInterval = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(sampleInterval);
            // Moves the start time back over the samples left from the previous call, so they keep
            // their own times. Example: 5 stored samples at a sample interval of 2 ticks give
            // baseTime - 10.
            long beginningTime = (long)(baseTime - storeCount * sampleInterval);
            // Both points of a block fall inside its first sample interval. With an interval of 4
            // time units, they land at block start + 1 and block start + 3.
            double minUpdateInterval = timeForInterval * 0.25;
            double maxUpdateInterval = timeForInterval * 0.75;
            if (m_TempDataStore.Count > SubSampleRatio)
            {
                short maxVal = m_TempDataStore[0];
                short minVal = m_TempDataStore[0];
                int max = 0;
                int min = 0;
                int count = 0;
                for (int i = 1; i < m_TempDataStore.Count; i++)
                {
                    if (minVal > m_TempDataStore[i])
                    {
                        minVal = m_TempDataStore[i];
                        min = i;
                    }
                    if (maxVal < m_TempDataStore[i])
                    {
                        maxVal = m_TempDataStore[i];
                        max = i;
                    }
                    count++;
                    // i starts at 1 and count rises with it, so this fires when i equals
                    // SubSampleRatio. The extremes therefore span indices 0 through
                    // SubSampleRatio.
                    if (count == SubSampleRatio)
                    {
                        double xValue = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(beginningTime);
                        // The extreme with the lower index is plotted first, which keeps the
                        // direction of change. If all values are equal, both indices stay 0 and
                        // the else branch runs.
                        if (max > min)
                        {
                            filteredList.Add(new BasePoint(xValue + minUpdateInterval, minVal));
                            filteredList.Add(new BasePoint(xValue + maxUpdateInterval, maxVal));
                        }
                        else
                        {
                            filteredList.Add(new BasePoint(xValue + minUpdateInterval, maxVal));
                            filteredList.Add(new BasePoint(xValue + maxUpdateInterval, minVal));
                        }
                        beginningTime = (long)(beginningTime + sampleInterval * SubSampleRatio);
                        m_TempDataStore.RemoveRange(0, SubSampleRatio);
                        // The loop's i++ turns this into 1, so the next block again compares from
                        // index 1 against the seed at index 0.
                        i = 0;
                        count = 0;
                        // Example: 45 new samples on an empty store make two blocks and four
                        // points, leaving 5 samples for the next call.
                        if (m_TempDataStore.Count < SubSampleRatio)
                        {
                            // we removed them. so we need to exit. 
                            break;
                        }
                        maxVal = m_TempDataStore[0];
                        minVal = m_TempDataStore[0];
                        max = 0;
                        min = 0;
                    }
                }
            }
            return filteredList;
        }
    }
}
