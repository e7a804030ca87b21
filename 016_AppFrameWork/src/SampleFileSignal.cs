using System;

namespace AppFrameWork
{
    /// <summary>
    /// Common part of the oscilloscope file readers (Agilent .bin, LeCroy .trc, R&amp;S .wfm.bin,
    /// Keysight .h5, ADC .gpd): the reader loads the whole record into Samples when it is opened,
    /// and the ReadWaveform calls copy the asked part of it into DataChunkBuffer. Each reader
    /// checks the file's own header and throws when the file is not of its format, so
    /// BrivatraFileFormat can try the readers one after the other.
    /// </summary>
    public abstract class SampleFileSignal : BaseSignal
    {
        protected double[] Samples = new double[0];
        public bool CalledFromBRIVATRAFormat;

        protected void SetRecord(string fileName, double[] samples, double sampleInterval, double triggerPosition)
        {
            Name = System.IO.Path.GetFileNameWithoutExtension(fileName);
            Samples = samples;
            RecordLength = samples.Length;
            SampleRate = sampleInterval;
            TriggerPosition = triggerPosition;
            UpdateMinMax = true;
            UpdateHighLow = true;
        }

        public override bool ReadWaveform()
        {
            return ReadWaveform(0, RecordLength);
        }

        public override bool ReadWaveform(long signalIndex)
        {
            return ReadWaveform(signalIndex, ChunkLength > 0 ? ChunkLength : RecordLength);
        }

        public override bool ReadNextChunk()
        {
            return ReadWaveform(ChunkEndIndex + 1, ChunkLength > 0 ? ChunkLength : RecordLength);
        }

        /// <summary>
        /// Copies readLength samples from readStartIndex (fewer at the end of the record) into
        /// DataChunkBuffer; false when the start lies outside the record.
        /// </summary>
        public override bool ReadWaveform(long readStartIndex, long readLength)
        {
            if (readStartIndex < 0 || readStartIndex >= RecordLength)
                return false;
            long n = Math.Min(readLength, RecordLength - readStartIndex);
            double[] buf = new double[n];
            Array.Copy(Samples, readStartIndex, buf, 0, n);
            DataChunkBuffer = buf;
            ChunkStartIndex = readStartIndex;
            ChunkEndIndex = readStartIndex + n - 1;
            ChunkLength = n;
            return true;
        }
    }
}
