/*
 * Writes a channel file in the layout the reader expects. The first single-value WriteChannelData
 * call writes the start time and sample interval as a header, and every value is then appended as
 * an 8-byte double. Cleanup flushes and closes the file and may be called more than once.
 */
using System.Collections.Generic;
using System.IO;
using EvsaDex.DataPoints;

namespace EvsaDex
{
    public class BRIVATRAChannelWriter
    {
        private string _fullPathName;
        private BinaryWriter _fileWriter;
        private bool _isHeaderWritten;

        private List<BasePoint> _writeBuffer;

        public int FileDataLength;

        public BRIVATRAChannelWriter(string fullPathName)
        {
            _fullPathName = fullPathName;
            // FileMode.Create truncates any existing file, and FileShare.ReadWrite lets a reader
            // open the file while writing continues.
            _fileWriter = new BinaryWriter(new FileStream(fullPathName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite));
            _isHeaderWritten = false;

            _writeBuffer = new List<BasePoint>();
        }

        private void WriterHeader(double timeStamp, double sampleInterval)
        {
            _fileWriter.Write(timeStamp);           
            _fileWriter.Write(sampleInterval);
            _isHeaderWritten = true;
        }

        public void Cleanup()
        {
            if (_fileWriter != null)
            {
                _fileWriter.Flush();
                _fileWriter.Close();
                _fileWriter = null;
            }
        }
        
        public void AddToWriteBuffer(List<BasePoint> points)
        {
            _writeBuffer.AddRange(points);
        }

        /// <summary>
        /// Only the first call's timeStamp and sampleInterval reach the file; later calls use value
        /// alone.
        /// </summary>
        public void WriteChannelData(double timeStamp, double sampleInterval, double value)
        {
            if (!_isHeaderWritten) 
            {
                WriterHeader(timeStamp, sampleInterval);
            }
            
            _fileWriter.Write(value);
        }

        /// <summary>
        /// Writes no header, so the single-value overload must have run first for the file to match
        /// the reader's layout. length must not exceed data.Count.
        /// </summary>
        public void WriteChannelData(List<double> data, int length)
        {
            for (int i = 0; i < length; i++)
            {
                _fileWriter.Write(data[i]);
            }
        }
    }
}
