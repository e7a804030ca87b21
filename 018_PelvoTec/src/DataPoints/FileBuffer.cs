using System;
using System.IO;

namespace PelvoTec.DataPoints
{
    /// <summary>
    /// Raw ADC samples of one channel kept in a file, two bytes (little endian) per sample,
    /// with the tick time of the first sample and the ticks between samples.
    /// </summary>
    [Serializable]
    public class FileBuffer
    {
        public long StartTime = 0;
        public long SampleInterval = 1;
        public int Length = 0;
        public string FileName;
        [NonSerialized]
        FileStream m_Writer;

        public FileBuffer(string fileName)
        {
            FileName = fileName;
        }

        public long EndTime
        {
            get { return StartTime + Length * SampleInterval; }
        }

        public long GetFilsize
        {
            get { return File.Exists(FileName) ? new FileInfo(FileName).Length : 0; }
        }

        public void AddData(System.Collections.Generic.List<ushort> newData, long sampleInterval)
        {
            if (m_Writer == null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FileName));
                m_Writer = new FileStream(FileName, Length == 0 ? FileMode.Create : FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            }
            SampleInterval = sampleInterval;
            foreach (ushort value in newData)
            {
                m_Writer.WriteByte((byte)value);
                m_Writer.WriteByte((byte)(value >> 8));
            }
            m_Writer.Flush();
            Length += newData.Count;
        }

        /// <summary>
        /// Reads count samples from index on; fewer when the file ends first.
        /// </summary>
        public ushort[] Read(int index, int count)
        {
            if (index < 0)
                index = 0;
            if (count > Length - index)
                count = Length - index;
            if (count <= 0 || !File.Exists(FileName))
                return new ushort[0];
            byte[] bytes = new byte[count * 2];
            using (FileStream fs = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                fs.Seek((long)index * 2, SeekOrigin.Begin);
                count = fs.Read(bytes, 0, bytes.Length) / 2;
            }
            ushort[] values = new ushort[count];
            for (int i = 0; i < count; i++)
                values[i] = (ushort)(bytes[2 * i] | (bytes[2 * i + 1] << 8));
            return values;
        }

        public int GetIndexFromTime(long time)
        {
            return (int)((time - StartTime) / SampleInterval);
        }

        /// <summary>
        /// Points this buffer at a raw file loaded from a trace; the sample count comes from the file size.
        /// </summary>
        public bool LoadTrace(string fileName)
        {
            Close();
            FileName = fileName;
            Length = (int)(GetFilsize / 2);
            return true;
        }

        public void Close()
        {
            if (m_Writer != null)
            {
                m_Writer.Dispose();
                m_Writer = null;
            }
        }

        /// <summary>
        /// Starts a new, empty raw file at the same name (after the old one was saved into a trace).
        /// </summary>
        public void ResetFileBuffer()
        {
            Close();
            Length = 0;
        }
    }
}
