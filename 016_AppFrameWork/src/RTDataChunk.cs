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
        public void AddChannel(int channel, ushort firstValue, int samplesPerMilliSecond, int startIndex)
        {
            RTChannelData data = new RTChannelData(samplesPerMilliSecond, startIndex);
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
        public int SamplesPerMilliSecond { get; set; }
        public int StartIndex { get; set; }

        public RTChannelData(int samplesPerMilliSecond, int startIndex)
        {
            SamplesPerMilliSecond = samplesPerMilliSecond;
            StartIndex = startIndex;
        }

        public void AddPoint(ushort value)
        {
            Data.Add(value);
        }
    }
}
