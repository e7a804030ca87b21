using System;
using System.IO;
using System.Text.RegularExpressions;

namespace AppFrameWork
{
    /// <summary>
    /// Reader of the Rohde &amp; Schwarz oscilloscope waveform (.Wfm.bin): the data file holds an
    /// 8-byte prefix and then float samples in volts; the header file beside it (the same name
    /// without ".Wfm") is XML whose "Resolution" property is the sample interval.
    /// </summary>
    public class RnSBinFormat : SampleFileSignal
    {
        public RnSBinFormat(string fileName, bool isCalledFromBRIVATRAFmt = false)
        {
            CalledFromBRIVATRAFormat = isCalledFromBRIVATRAFmt;
            if (!fileName.ToUpper().EndsWith(".WFM.BIN"))
                throw new InvalidDataException(fileName + " is not a valid R&S Wfm.bin Format");
            string headerFile = fileName.Substring(0, fileName.Length - ".Wfm.bin".Length) + ".bin";
            double resolution = 0;
            if (File.Exists(headerFile))
            {
                Match m = Regex.Match(File.ReadAllText(headerFile), "Name=\"Resolution\"\\s+Value=\"([^\"]+)\"");
                if (m.Success)
                    double.TryParse(m.Groups[1].Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out resolution);
            }
            using (BinaryReader br = new BinaryReader(File.OpenRead(fileName)))
            {
                br.ReadBytes(8);
                long count = (br.BaseStream.Length - 8) / 4;
                double[] samples = new double[count];
                for (long i = 0; i < count; i++)
                    samples[i] = br.ReadSingle();
                SetRecord(fileName, samples, resolution, 0);
            }
        }
    }
}
