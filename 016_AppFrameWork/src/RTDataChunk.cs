using System;
using System.Collections.Generic;

namespace AppFrameWork
{
    /// <summary>
    /// One block of ADC samples read from the tester: the time stamp of its first sample, the
    /// ticks between samples and the samples of each channel (keyed by channel number).
    /// </summary>
    [Serializable]
    public class RTDataChunk
    {
        public long TimeStamp { get; set; }
        public long TicksPerSample { get; set; }
        public int ValidSampleCount { get; set; }
        public int RecordLength { get; set; }
        public Dictionary<int, RTChannelData> ChannelInfo { get; set; } = new Dictionary<int, RTChannelData>();

        public RTDataChunk(long timeStamp, long ticksPerSample, int validSampleCount)
        {
            TimeStamp = timeStamp;
            TicksPerSample = ticksPerSample;
            ValidSampleCount = validSampleCount;
        }

        /// <summary>
        /// Starts a channel with its first sample.
        /// </summary>
        public void AddChannel(int channel, ushort firstValue, int samplesPerMilliSecond, int originalChannelId)
        {
            RTChannelData data = new RTChannelData(samplesPerMilliSecond, originalChannelId);
            data.AddPoint(firstValue);
            ChannelInfo[channel] = data;
        }

        /// <summary>
        /// Drops all channels and samples and clears the time stamp and counts.
        /// </summary>
        public void Reset()
        {
            ChannelInfo.Clear();
            TimeStamp = 0;
            ValidSampleCount = 0;
            RecordLength = 0;
        }
    }

    /// <summary>
    /// The raw samples of one ADC channel within an RTDataChunk.
    /// </summary>
    [Serializable]
    public class RTChannelData
    {
        public List<ushort> Data { get; set; } = new List<ushort>();
        public List<RTPlotPoint> DisplayPoints { get; set; } = new List<RTPlotPoint>();
        public int SamplesPerMilliSecond { get; set; }
        /// <summary>
        /// The tester's own channel number the samples came from (-1 when not given).
        /// </summary>
        public int OriginalChannelId { get; set; }

        public RTChannelData(int samplesPerMilliSecond, int originalChannelId)
        {
            SamplesPerMilliSecond = samplesPerMilliSecond;
            OriginalChannelId = originalChannelId;
        }

        public void AddPoint(ushort value)
        {
            Data.Add(value);
        }
    }

    /// <summary>
    /// One point of a channel prepared for display.
    /// </summary>
    [Serializable]
    public class RTPlotPoint
    {
    }
}
