/*
 * Holds one sample as a time and a value, and turns lists of short samples into such points, each
 * one sample interval later than the one before.
 */
using System;
using System.Collections.Generic;
using AppFrameWork;

namespace EvsaDex.DataPoints
{
    [Serializable]
    public class BasePoint
    {
        public double _time;

        public double Time
        {
            get
            {
                return _time;
            }
            set
            {
                // Divides by 10^4 and multiplies back in double arithmetic with no integer cast,
                // so the stored time equals the input apart from floating-point rounding.
                _time = (value / Math.Pow(10, 4)) * (Math.Pow(10, 4));
            }
        }
        public double Value { get; set; }

        public BasePoint()
        {
            this.Time = 0;
            this.Value = 0;
        }

        public BasePoint(double timeStamp, double value)
        {
            this.Time = timeStamp;
            this.Value = value;
        }

        /// <summary>
        /// Walks the chunks in order and skips any chunk whose ChannelInfo lacks the series'
        /// channel, so the result may cover fewer chunks than it was given.
        /// </summary>
        public static List<BasePoint> RTDataChunkToBasePoint(IDisplaySeries series, List<RTDataChunk> rtdataChunk)
        {
            List<BasePoint> result = new List<BasePoint>();
            foreach (RTDataChunk chunk in rtdataChunk)
            {
                if (!chunk.ChannelInfo.ContainsKey((int)series.Channel.Value)) continue;
                List<short> channelData = chunk.ChannelInfo[(int)series.Channel.Value].Data;
                // Chunk timestamps and sample spacing are in ticks and are scaled by 10^-8 here;
                // for example, 200000000 ticks gives a time of 2.
                double timestamp = chunk.TimeStamp * Math.Pow(10, -8);
                double interval = chunk.TicksPerSample * Math.Pow(10, -8);

                foreach (short data in channelData)
                {
                    BasePoint point = new BasePoint() { Time = timestamp, Value = data};
                    result.Add(point);
                    timestamp = timestamp + interval;
                }
            }

            return result;
        }

        /// <summary>
        /// Unlike the chunk overload, this one asks the host's RTDataManager to convert ticks to
        /// time, for both the start and the spacing.
        /// </summary>
        public static List<BasePoint> RTDataChunkToBasePoint(List<short> data, long baseTime, long sampleInterval)
        {
            List<BasePoint> result = new List<BasePoint>();
            double timestamp = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(baseTime);
            double interval = FWAppObj.FWHost.RTDataManager.GetTimeForTicks(sampleInterval);
            foreach (short rtdata in data)
            {
                BasePoint point = new BasePoint() { Time = timestamp, Value = rtdata };
                result.Add(point);
                timestamp = timestamp + interval;
            }

            return result;
        }
        
        
    }
}
