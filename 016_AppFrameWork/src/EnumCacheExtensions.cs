using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AppFrameWork
{
    /// <summary>
    /// Conversions between channel numbers, names and enum values, cached like Host's enum name
    /// caches, so the real-time decode path does not parse enum names again for every sample.
    /// </summary>
    public static class EnumCacheExtensions
    {
        private static readonly ConcurrentDictionary<int, C2Gen2_LSADC_Channel> _gen2Channels = new ConcurrentDictionary<int, C2Gen2_LSADC_Channel>();
        private static readonly ConcurrentDictionary<string, LSADC_Channel> _gen1Channels = new ConcurrentDictionary<string, LSADC_Channel>();
        private static readonly ConcurrentDictionary<Enum, string> _enumNames = new ConcurrentDictionary<Enum, string>();
        private static readonly ConcurrentDictionary<Enum, int> _enumValues = new ConcurrentDictionary<Enum, int>();
        private static readonly ConcurrentDictionary<Enum, string> _declaredNames = new ConcurrentDictionary<Enum, string>();

        public static C2Gen2_LSADC_Channel IntToGen2ChannelEnumCached(this int channelId)
        {
            return _gen2Channels.GetOrAdd(channelId, id => (C2Gen2_LSADC_Channel)id);
        }

        public static LSADC_Channel StringToGen1ChannelEnumCached(this string channelName)
        {
            return _gen1Channels.GetOrAdd(channelName, name => (LSADC_Channel)Enum.Parse(typeof(LSADC_Channel), name));
        }

        /// <summary>
        /// Name of the first member declared with the value. Where several names stand for one value
        /// (LSADC channels, test results), ToString may give any of them; code that matches or shows
        /// members by name uses this.
        /// </summary>
        public static string DeclaredName(this Enum value)
        {
            return _declaredNames.GetOrAdd(value, v => v.GetType().GetFields(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(f => f.GetValue(null).Equals(v))?.Name ?? v.ToString());
        }

        public static string EnumToStringCached(this Enum value)
        {
            return _enumNames.GetOrAdd(value, v => v.ToString());
        }

        public static int EnumToIntCached(this Enum value)
        {
            return _enumValues.GetOrAdd(value, v => Convert.ToInt32(v));
        }

        /// <summary>
        /// Enum member named by the text, ignoring case; default(T) when no member has that name.
        /// </summary>
        public static T ToEnum<T>(this string value) where T : struct
        {
            T result;
            return Enum.TryParse(value?.Trim(), true, out result) ? result : default(T);
        }

        /// <summary>
        /// The first count bytes as hex text ("0x0A 0xFF "), for logging raw data.
        /// </summary>
        public static string ConvertToString(this List<byte> data, int count)
        {
            return string.Concat(data.Take(count).Select(b => "0x" + b.ToString("X2") + " "));
        }
    }

    /// <summary>
    /// Helpers for waveform files and sample arrays.
    /// Smoothing of sample arrays: each output value is the mean of windowSize consecutive
    /// inputs, so the result is windowSize - 1 values shorter; a window of 1 or less, or longer
    /// than the array, returns the array as it is.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// Name shown as the title of the application's messages.
        /// </summary>
        public static string AppName => FWAppObj.FWHost.AppDisplayName;

        public static double[] MovingAverageForPoints(double[] samples, int windowSize)
        {
            if (windowSize <= 1 || samples.Length < windowSize)
                return samples;
            double[] result = new double[samples.Length - windowSize + 1];
            double sum = 0;
            for (int i = 0; i < samples.Length; i++)
            {
                sum += samples[i];
                if (i >= windowSize)
                    sum -= samples[i - windowSize];
                if (i >= windowSize - 1)
                    result[i - windowSize + 1] = sum / windowSize;
            }
            return result;
        }

        public static UInt16[] MovingAverageForADCs(UInt16[] samples, int windowSize)
        {
            double[] averaged = MovingAverageForPoints(samples.Select(s => (double)s).ToArray(), windowSize);
            return averaged.Select(v => (UInt16)Math.Round(v)).ToArray();
        }

        public static string GetStringFromByteArray(byte[] data, int start, int length)
        {
            return System.Text.Encoding.ASCII.GetString(data, start, length);
        }

        /// <summary>
        /// Value stored at start in the byte order given by littleEndian.
        /// </summary>
        public static int GetInt32FromByteArray(byte[] data, int start, bool littleEndian)
        {
            return BitConverter.ToInt32(Ordered(data, start, 4, littleEndian), 0);
        }

        public static double GetDoubleFromByte(byte[] data, int start, bool littleEndian)
        {
            return BitConverter.ToDouble(Ordered(data, start, 8, littleEndian), 0);
        }

        private static byte[] Ordered(byte[] data, int start, int length, bool littleEndian)
        {
            byte[] b = new byte[length];
            Array.Copy(data, start, b, 0, length);
            if (littleEndian != BitConverter.IsLittleEndian)
                Array.Reverse(b);
            return b;
        }
    }
}
