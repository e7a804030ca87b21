using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace AppFrameWork
{
    /// <summary>
    /// Header of a .gwfm waveform file: stream properties and the calibration of the channel.
    /// </summary>
    public class BRIVATRAWfmHeader
    {
        public BRIVATRAWfmType WfmType;
        public int ChannelIndex;
        public double SampleRate;
        public int SubSamplingRatio;
        public double VerticalOffset;
        public int AdcBits;
        public double TriggerPosition;
        public long StartIndex;
        public bool IsSigned;
        public bool IsCompressed;
        public int ChannelId;
        public double ADCSampleRateTicks;
        public long StartTickIndex;
        public long StopTickIndex;
        public int CalibrationChannel = -1;
        public double CalibrationOffset;
        public double CalibrationGradient = 1.0;
        public double CableCompensation;

        public void AddCalibrationData(int channel, double offset, double gradient, double cableCompensation)
        {
            CalibrationChannel = channel;
            CalibrationOffset = offset;
            CalibrationGradient = gradient;
            CableCompensation = cableCompensation;
        }
    }

    /// <summary>
    /// The program's own waveform file (.gwfm): a captured ADC stream written sample by sample and
    /// read back as an ISignal. File layout: "GWFM", header length (Int32), header (JSON, UTF-8),
    /// then the raw samples as Int32. Read samples are raw * gradient + offset of the header's
    /// calibration.
    /// </summary>
    public class BRIVATRAWfm : BaseSignal
    {
        private const string MAGIC = "GWFM";
        private readonly string m_FileName;
        private readonly bool m_WriteMode;
        private readonly List<int> m_Points = new List<int>();
        public BRIVATRAWfmHeader m_WfmHeader = new BRIVATRAWfmHeader();
        public long m_StartTickIndex;
        public long m_StopTickIndex;
        public double ADCSampleRateTicks;
        public string FileName => m_FileName;
        /// <summary>Samples of the loaded chunk.</summary>
        public List<double> ChunkData => new List<double>(DataChunkBuffer ?? new double[0]);
        /// <summary>Times of the first and last sample in seconds (10 ns ticks, as GetTimeForTicks counts them).</summary>
        public double SignalStartTime => m_StartTickIndex * 1e-08;
        public double SignalStopTime => m_StopTickIndex * 1e-08;

        public BRIVATRAWfm(string fileName, bool writeMode, BRIVATRAWfmType wfmType)
        {
            m_FileName = fileName;
            m_WriteMode = writeMode;
            m_WfmHeader.WfmType = wfmType;
            Name = Path.GetFileNameWithoutExtension(fileName);
        }

        /// <summary>
        /// Opens a file for reading with the given sample interval and vertical range.
        /// </summary>
        public BRIVATRAWfm(string fileName, bool writeMode, bool displayBufferReq, double sampleInterval, double verticalRange, BRIVATRAWfmType wfmType)
            : this(fileName, writeMode, wfmType)
        {
            CreateDisplayBuffer = displayBufferReq;
            SampleRate = sampleInterval > 0 ? 1.0 / sampleInterval : 0;
            MaxValue = verticalRange;
        }

        public void SetStreamProperties(int channelIndex, double sampleRate, int subSamplingRatio, double verticalOffset, int adcBits,
            double triggerPosition, long startIndex, bool isSigned, bool isCompressed, int channelId)
        {
            m_WfmHeader.ChannelIndex = channelIndex;
            m_WfmHeader.SampleRate = sampleRate;
            m_WfmHeader.SubSamplingRatio = subSamplingRatio;
            m_WfmHeader.VerticalOffset = verticalOffset;
            m_WfmHeader.AdcBits = adcBits;
            m_WfmHeader.TriggerPosition = triggerPosition;
            m_WfmHeader.StartIndex = startIndex;
            m_WfmHeader.IsSigned = isSigned;
            m_WfmHeader.IsCompressed = isCompressed;
            m_WfmHeader.ChannelId = channelId;
        }

        /// <summary>
        /// Appends one raw sample (the index argument is not used: samples are kept in order).
        /// </summary>
        public void AddPoints(int value, int index)
        {
            m_Points.Add(value);
        }

        public void WriteData(ushort[] data, int offset, int count, int index)
        {
            int n = count > 0 ? count : data.Length - offset;
            for (int i = offset; i < offset + n && i < data.Length; i++)
                m_Points.Add(data[i]);
        }

        /// <summary>
        /// Writes the header and all samples added so far to the file.
        /// </summary>
        public void CloseWriteFile()
        {
            if (!m_WriteMode)
                return;
            m_WfmHeader.ADCSampleRateTicks = ADCSampleRateTicks;
            m_WfmHeader.StartTickIndex = m_StartTickIndex;
            m_WfmHeader.StopTickIndex = m_StopTickIndex;
            byte[] header = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(m_WfmHeader));
            using (BinaryWriter bw = new BinaryWriter(File.Create(m_FileName)))
            {
                bw.Write(Encoding.ASCII.GetBytes(MAGIC));
                bw.Write(header.Length);
                bw.Write(header);
                foreach (int p in m_Points)
                    bw.Write(p);
            }
        }

        public override bool ReadWaveform()
        {
            return ReadWaveform(0, -1);
        }

        public override bool ReadWaveform(long signalIndex)
        {
            return ReadWaveform(signalIndex, -1);
        }

        public override bool ReadNextChunk()
        {
            return ReadWaveform(ChunkEndIndex + 1, ChunkLength > 0 ? ChunkLength : -1);
        }

        /// <summary>
        /// Loads readLength samples (all when negative) from readStartIndex into DataChunkBuffer.
        /// </summary>
        public override bool ReadWaveform(long readStartIndex, long readLength)
        {
            if (!File.Exists(m_FileName))
                return false;
            using (BinaryReader br = new BinaryReader(File.OpenRead(m_FileName)))
            {
                if (Encoding.ASCII.GetString(br.ReadBytes(4)) != MAGIC)
                    return false;
                int len = br.ReadInt32();
                m_WfmHeader = JsonConvert.DeserializeObject<BRIVATRAWfmHeader>(Encoding.UTF8.GetString(br.ReadBytes(len)));
                long dataStart = br.BaseStream.Position;
                RecordLength = (br.BaseStream.Length - dataStart) / 4;
                if (readStartIndex < 0 || readStartIndex >= RecordLength)
                    return false;
                long n = readLength < 0 ? RecordLength - readStartIndex : Math.Min(readLength, RecordLength - readStartIndex);
                br.BaseStream.Position = dataStart + readStartIndex * 4;
                double[] buf = new double[n];
                for (long i = 0; i < n; i++)
                    buf[i] = br.ReadInt32() * m_WfmHeader.CalibrationGradient + m_WfmHeader.CalibrationOffset;
                DataChunkBuffer = buf;
                ChunkStartIndex = readStartIndex;
                ChunkEndIndex = readStartIndex + n - 1;
                ChunkLength = n;
                TriggerPosition = m_WfmHeader.TriggerPosition;
                if (m_WfmHeader.SampleRate > 0)
                    SampleRate = m_WfmHeader.SampleRate;
                m_StartTickIndex = m_WfmHeader.StartTickIndex;
                m_StopTickIndex = m_WfmHeader.StopTickIndex;
                ADCSampleRateTicks = m_WfmHeader.ADCSampleRateTicks;
            }
            return true;
        }
    }
}
