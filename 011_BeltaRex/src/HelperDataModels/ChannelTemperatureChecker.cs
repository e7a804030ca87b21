/*
 * Defines fixed temperature checkers for channels 1, 7, 8 and 9, plus a factory that bundles them.
 * Each checker pairs a channel number with an expected limit and a uint address. It then compares
 * the limit carried in a C2OvtChannelData against its own. Callers get all four through
 * CreateCheckers.
 */
using System.Collections.Generic;
using BeltaRex.SysData;
using C2SysData = BeltaRex.SysData.C2SysData;

namespace BeltaRex.HelperDataModels
{
    /// <summary>
    /// The outer class holds no state; it only groups the nested checkers, reached as
    /// ChannelTemperatureChecker.ChannelNTemperatureChecker.
    /// </summary>
    public class ChannelTemperatureChecker
    {
        public ChannelTemperatureChecker()
        {
        }

        public class Channel1TemperatureChecker : IChannelTemperatureChecker
        {
            public int ChannelNumber => 1;
            public int Limit => 70;
            public uint TempChannelAddress => 2869; // 0xB35

            public bool IsLimitExceeded(C2SysData.C2OvtChannelData channelData)
            {
                // Any mismatch counts, above or below: a stored limit of 75 or 65 yields true, and
                // only exactly 70 yields false.
                return channelData.Limit != Limit ? true : false;
            }
        }

        public class Channel7TemperatureChecker : IChannelTemperatureChecker
        {
            public int ChannelNumber => 7;
            /// <summary>
            /// Channels 7, 8 and 9 share the limit 80 and differ only in number and address.
            /// </summary>
            public int Limit => 80;
            public uint TempChannelAddress => 3367; // 0xD27

            public bool IsLimitExceeded(C2SysData.C2OvtChannelData channelData)
            {
                return channelData.Limit != Limit ? true : false;
            }
        }

        public class Channel8TemperatureChecker : IChannelTemperatureChecker
        {
            public int ChannelNumber => 8;
            public int Limit => 80;
            public uint TempChannelAddress => 3450; // 0xD7A

            public bool IsLimitExceeded(C2SysData.C2OvtChannelData channelData)
            {
                return channelData.Limit != Limit ? true : false;
            }
        }

        public class Channel9TemperatureChecker : IChannelTemperatureChecker
        {
            public int ChannelNumber => 9;
            public int Limit => 80;
            public uint TempChannelAddress => 3533; // 0xDCD

            public bool IsLimitExceeded(C2SysData.C2OvtChannelData channelData)
            {
                return channelData.Limit != Limit ? true : false;
            }
        }
    }

    public static class TemperatureCheckerFactory
    {
        public static List<IChannelTemperatureChecker> CreateCheckers()
        {
            // Each call builds fresh instances, in the order 1, 7, 8, 9.
            return new List<IChannelTemperatureChecker>
            {
                new ChannelTemperatureChecker.Channel1TemperatureChecker(),
                new ChannelTemperatureChecker.Channel7TemperatureChecker(),
                new ChannelTemperatureChecker.Channel8TemperatureChecker(),
                new ChannelTemperatureChecker.Channel9TemperatureChecker()
            };
        }
    }
}
