/*
 * Holds what one named test collected: a sample list for each channel, with its start time and
 * sample interval, plus two lists of PD messages. The constructors leave every collection empty,
 * never null.
 */
using AppFrameWork;
using SelvaDex;
using System.Collections.Generic;

namespace USB_PDModule.Helpers
{
    public class ChannelData
    {
        public double StartTime;
        public double SampleInterval;
        public string ChannalName;
        public List<double> Data;

        public ChannelData(string channelName, double startTime, double sampleInterval)
        {
            Data = new List<double>();
            StartTime = startTime;
            SampleInterval = sampleInterval;
            ChannalName = channelName;
        }
    }

    public class TestDataCollection
    {
        public string TestName;
        /// <summary>
        /// A SortedDictionary keeps the channels ordered by LSADC_Channel and allows one entry per
        /// channel, so calling Add a second time with the same channel throws.
        /// </summary>
        public SortedDictionary<LSADC_Channel, ChannelData> ChDataCollection;
        public List<PDMessage> Messages;
        public List<PDMessage> AssertionMsgs;

        public TestDataCollection(string testName)
        {
            TestName = testName;
            ChDataCollection = new SortedDictionary<LSADC_Channel, ChannelData>();
            Messages = new List<PDMessage>();
            AssertionMsgs = new List<PDMessage>();
        }
    }
}
