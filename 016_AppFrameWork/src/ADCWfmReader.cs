using System;
using System.IO;

namespace AppFrameWork
{
    /// <summary>
    /// Reader of a raw ADC capture (.gpd): 16-bit little-endian words as the tester's ADC sends
    /// them, each holding a 12-bit code in its low bits; the samples are the codes.
    /// </summary>
    public class ADCWfmReader : SampleFileSignal
    {
        public ADCWfmReader(string fileName)
        {
            byte[] raw = File.ReadAllBytes(fileName);
            double[] samples = new double[raw.Length / 2];
            for (int i = 0; i < samples.Length; i++)
                samples[i] = BitConverter.ToUInt16(raw, 2 * i) & 0x0FFF;
            SetRecord(fileName, samples, 0, 0);
        }
    }
}
