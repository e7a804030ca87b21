/*
 * Reads time-stamped samples from a channel file laid out as a 16-byte header (start time and
 * sample interval, both doubles) followed by one 8-byte double per sample. Each call to
 * GetChannelDataFor re-reads the header and the current file length, clamps the requested window
 * to the recorded span, seeks to the first record and returns points whose times GetTimeStamp
 * derives from each record's byte position. Cleanup closes the reader, and no other call may
 * follow it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvsaDex.DataPoints;

namespace EvsaDex
{
    public class BRIVATRAChannelReader
    {
        /// <summary>
        /// Opened with FileShare.ReadWrite, so the file may still be open for writing elsewhere
        /// while it is read.
        /// </summary>
        private BinaryReader _fileReader;

        private double _minTime;
        private double _maxTime;
        private double _sampleInterval;        

        private const int SizeOfRecord = 8;
        private const int HeaderSize = 16;

        public BRIVATRAChannelReader(string pathName)
        {
            _fileReader = new BinaryReader(File.Open(pathName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        }

        private void ReadHeader()
        {
            _fileReader.BaseStream.Seek(0, SeekOrigin.Begin);

            _minTime = _fileReader.ReadDouble();            
            _sampleInterval = _fileReader.ReadDouble();

            // Integer division counts whole records only. For example, a length of 96 with start
            // 2.0 and interval 0.001 gives (96-16)/8 = 10 records and a max time of 2.01, the time
            // just after the last record.
            _maxTime = (_fileReader.BaseStream.Length - HeaderSize) / SizeOfRecord * _sampleInterval + _minTime;
        }

        public List<BasePoint> GetChannelDataFor(double startTime, double endTime)
        {
            if (_fileReader.BaseStream.Length == 0) return new List<BasePoint>();

            ReadHeader();

            startTime = startTime < _minTime ? _minTime : startTime;
            endTime = endTime > _maxTime ? _maxTime : endTime;

            // Times become record offsets by truncation. With start 2.0 and interval 0.001, a
            // start time of 2.0035 gives index 3 and byte position 3*8+16 = 40.
            var startPosition = Convert.ToInt64((int)((startTime - _minTime) / _sampleInterval) * SizeOfRecord) + HeaderSize;
            var endPosition = Convert.ToInt64((int)((endTime - _minTime) / _sampleInterval) * SizeOfRecord) + HeaderSize;

            var points = new List<BasePoint>();

            _fileReader.BaseStream.Seek(HeaderSize, SeekOrigin.Begin);
            _fileReader.BaseStream.Seek(startPosition, SeekOrigin.Begin);

            // Reads up to but not including endPosition, and stops early if less than one full
            // record remains before the end of the file.
            while (_fileReader.BaseStream.Position < endPosition && _fileReader.BaseStream.Position <= _fileReader.BaseStream.Length - SizeOfRecord)
            {
                var point = new BasePoint();
                // The time is taken before ReadDouble advances the position, so it matches the
                // record being read.
                point.Time = GetTimeStamp(_fileReader.BaseStream.Position);
                point.Value = _fileReader.ReadDouble();
                points.Add(point);
            }

            return points;
        }

        public void Cleanup()
        {
            if (_fileReader != null)
            {
                _fileReader.Close();
                _fileReader = null;
            }
        }

        private double GetTimeStamp(long position)
        {
            return Convert.ToDouble(position - HeaderSize) / SizeOfRecord * _sampleInterval + _minTime;
        } 
    }
}
