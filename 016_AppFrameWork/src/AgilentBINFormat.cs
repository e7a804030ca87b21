using System;
using System.IO;
using System.Text;

namespace AppFrameWork
{
    /// <summary>
    /// Reader of the Agilent/Keysight oscilloscope binary waveform file (.bin): file header
    /// ("AG", version, file size, number of waveforms), then per waveform a header (points,
    /// x increment and origin ...) and a data header (buffer type, bytes per point); the first
    /// waveform is read. Float buffers hold volts; integer buffers are taken as they are.
    /// </summary>
    public class AgilentBINFormat : SampleFileSignal
    {
        public AgilentBINFormat(string fileName, bool isCalledFromBRIVATRAFmt = false)
        {
            CalledFromBRIVATRAFormat = isCalledFromBRIVATRAFmt;
            using (BinaryReader br = new BinaryReader(File.OpenRead(fileName)))
            {
                if (Encoding.ASCII.GetString(br.ReadBytes(2)) != "AG")
                    throw new InvalidDataException(fileName + " is not a valid Agilent BIN Format");
                br.ReadBytes(2);                        // version
                br.ReadInt32();                         // file size
                if (br.ReadInt32() < 1)                 // number of waveforms
                    throw new InvalidDataException(fileName + " holds no waveform");
                long headerStart = br.BaseStream.Position;
                int headerSize = br.ReadInt32();
                br.ReadInt32();                         // waveform type
                br.ReadInt32();                         // number of buffers
                int points = br.ReadInt32();
                br.ReadInt32();                         // count
                br.ReadSingle();                        // x display range
                br.ReadDouble();                        // x display origin
                double xIncrement = br.ReadDouble();
                double xOrigin = br.ReadDouble();
                br.BaseStream.Position = headerStart + headerSize;
                long dataHeaderStart = br.BaseStream.Position;
                int dataHeaderSize = br.ReadInt32();
                br.ReadInt16();                         // buffer type
                short bytesPerPoint = br.ReadInt16();
                br.ReadInt32();                         // buffer size
                br.BaseStream.Position = dataHeaderStart + dataHeaderSize;
                double[] samples = new double[points];
                for (int i = 0; i < points; i++)
                    samples[i] = bytesPerPoint == 4 ? br.ReadSingle() : bytesPerPoint == 2 ? br.ReadInt16() : br.ReadByte();
                SetRecord(fileName, samples, xIncrement, xIncrement > 0 ? -xOrigin / xIncrement : 0);
            }
        }
    }
}
