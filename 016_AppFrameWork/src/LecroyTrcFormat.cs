using System;
using System.IO;
using System.Text;

namespace AppFrameWork
{
    /// <summary>
    /// Reader of the LeCroy oscilloscope waveform file (.trc): an optional "#9nnnnnnnnn" prefix,
    /// the WAVEDESC block (data width and byte order, block lengths, sample count, vertical gain
    /// and offset, horizontal interval and offset), then the samples; volts = gain * code - offset.
    /// </summary>
    public class LecroyTrcFormat : SampleFileSignal
    {
        public LecroyTrcFormat(string fileName, bool isCalledFromBRIVATRAFmt = false)
        {
            CalledFromBRIVATRAFormat = isCalledFromBRIVATRAFmt;
            byte[] raw = File.ReadAllBytes(fileName);
            int d = Encoding.ASCII.GetString(raw, 0, Math.Min(raw.Length, 64)).IndexOf("WAVEDESC", StringComparison.Ordinal);
            if (d < 0)
                throw new InvalidDataException(fileName + " is not a valid LeCroy TRC Format");
            bool word = BitConverter.ToInt16(raw, d + 32) == 1;
            bool bigEndian = BitConverter.ToInt16(raw, d + 34) == 0;
            Func<int, int, byte[]> field = (at, len) =>
            {
                byte[] b = new byte[len];
                Array.Copy(raw, d + at, b, 0, len);
                if (bigEndian == BitConverter.IsLittleEndian) Array.Reverse(b);
                return b;
            };
            int dataStart = d + BitConverter.ToInt32(field(36, 4), 0) + BitConverter.ToInt32(field(40, 4), 0)
                + BitConverter.ToInt32(field(48, 4), 0) + BitConverter.ToInt32(field(52, 4), 0);
            int count = BitConverter.ToInt32(field(116, 4), 0);
            float gain = BitConverter.ToSingle(field(156, 4), 0);
            float offset = BitConverter.ToSingle(field(160, 4), 0);
            float interval = BitConverter.ToSingle(field(176, 4), 0);
            double horizOffset = BitConverter.ToDouble(field(180, 8), 0);
            double[] samples = new double[count];
            for (int i = 0; i < count; i++)
            {
                int code;
                if (word)
                {
                    int at = dataStart + 2 * i;
                    code = bigEndian ? (short)(raw[at] << 8 | raw[at + 1]) : BitConverter.ToInt16(raw, at);
                }
                else
                    code = (sbyte)raw[dataStart + i];
                samples[i] = gain * code - offset;
            }
            SetRecord(fileName, samples, interval, interval > 0 ? -horizOffset / interval : 0);
        }
    }
}
