using System;
using System.Collections.Generic;
using System.Linq;
using AppFrameWork;
using System.IO;
using System.Diagnostics;
using System.Threading;

namespace EvsaDex
{
    /// <summary>
    /// File based data storage Class for 
    /// </summary>
    [Serializable]
    public class FileBuffer
    {
        /// <summary>
        /// the electrically visible buffer to write data
        /// </summary>
        short[] m_WriteBuffer;
        /// <summary>
        /// find buffer in memeory for visibility 
        /// </summary>
        short[] m_ReadBuffer;
        /// <summary>
        /// Current size of the write buffer
        /// </summary>
        int m_WriteBufferLength = 0;
        /// <summary>
        /// Size of the currnetly used read buffer
        /// </summary>
        int m_ReadBufferLength = 0;
        /// <summary>
        /// INdex of first buffer in main memeory
        /// </summary>
        int m_ReadBufferStartIndex = 0;
        /// <summary>
        /// Raw file storage name
        /// </summary>
        string m_FileName;
        /// <summary>
        /// Hardness factor for the size of buffers available
        /// </summary>
        int BUFFER_SIZE = 100000;
        /// <summary>
        /// Length of the file when completed writing
        /// </summary>
        int m_FileDataLength = 0;
        /// <summary>
        /// number of bytes to stre a sample in a file 
        /// </summary>
        int m_NumberOfBytePerSample = 2;
        /// <summary>
        /// Long representation of the time
        /// </summary>
        public long StartTime = 0;
        /// <summary>
        /// Long representation of the time interval
        /// </summary>
        public long SampleInterval = 1;
        /// <summary>
        /// Helps to use the readonly state after opening the file locally with the GUI
        /// </summary>
        bool m_IsFileLocked = false;
        /// <summary>
        /// This is the file stream to read and write data
        /// </summary>
        [NonSerialized]
        FileStream m_FileStreamStore;

        /// <summary>
        /// Returns -1 unless the stream is open for reading, seeking and writing.
        /// </summary>
        public long GetFilsize
        {
            get
            {
                long len = -1;
                if (m_FileStreamStore != null )
                {
                    if ( m_FileStreamStore.CanRead && m_FileStreamStore.CanSeek && m_FileStreamStore.CanWrite)
                        return m_FileStreamStore.Length;                    
                }
                return len;
            }
        }
        /// <summary>
        /// After the  buffer are written to disk it has this much length
        /// </summary>
        public long EndTime
        {
            get
            {
                // The end in ticks equals start + (samples on disk + pending samples) ×
                // SampleInterval. For example, start 0, 900 + 100 samples and interval 10 give
                // 10000.
                return StartTime + ((m_FileDataLength + m_WriteBufferLength)*SampleInterval);
            }
        }
        /// <summary>
        /// Length of the File or data
        /// </summary>
        public int Length
        {
            get
            {
                return m_FileDataLength + m_WriteBufferLength;
            }
        }
        /// <summary>
        /// Filename getter
        /// </summary>
        public string FileName
        {
            get
            {
                return m_FileName;
            }
            set
            {
                m_FileName = value;
            }
        }
        int debugCount = 0;
        /// <summary>
        /// FileMode.Create truncates any existing file of the same name. The same size is used for
        /// both the read and the write arrays.
        /// </summary>
        public FileBuffer(string fileName, int reqBufferSize = 100000)
        {
            BUFFER_SIZE = reqBufferSize;
            m_ReadBuffer = new short[BUFFER_SIZE];
            m_WriteBuffer = new short[BUFFER_SIZE];
            m_ReadBufferLength = 0;
            m_WriteBufferLength = 0;
            m_FileName = fileName;
            m_FileStreamStore = new FileStream(m_FileName,FileMode.Create,FileAccess.ReadWrite,FileShare.ReadWrite);
        }
        /// <summary>
        /// Attempts to load a previously stored trace file
        /// This is used for local GUIs
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool LoadTrace(string fileName)
        {
            bool ret = true;
            m_ReadBuffer = new short[BUFFER_SIZE];
            m_WriteBuffer = new short[BUFFER_SIZE];
            m_ReadBufferLength = 0;
            m_FileName = fileName;
            try
            {
                m_FileStreamStore = new FileStream(m_FileName, FileMode.Open, FileAccess.ReadWrite,FileShare.ReadWrite);
                // Only half the read buffer is requested. m_FileDataLength is not set here, so
                // ReadFromFile clamps against its current value.
                ReadFromFile(0, m_ReadBuffer.Length / 2);
            }
            catch (Exception )
            {
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// Write entire write buffer to the file
        /// </summary>
        public int WriteToFile(int count)
        {
            int ret = 0;
            if (m_FileStreamStore.CanSeek)
            {
                // The seek repeats after the lock is taken, so the write lands at the file's end
                // even if a reader moved the position meanwhile.
                m_FileStreamStore.Seek(0, SeekOrigin.End);
                // A count larger than the pending data writes nothing and returns 0.
                if (count <= m_WriteBufferLength)
                {
                    byte[] data = new byte[count * m_NumberOfBytePerSample];
                    Buffer.BlockCopy(m_WriteBuffer, 0, data, 0, data.Length);
                    bool lockAcquired = GetFileLock(200);
                    if (!lockAcquired)
                        return ret;
                    m_FileStreamStore.Seek(0, SeekOrigin.End);
                    m_FileStreamStore.Write(data, 0, data.Length);
                    ReleaseFileLock();

                    // Unwritten samples are shifted to the front so the write buffer always holds
                    // pending data from index 0.
                    int left = m_WriteBufferLength - count;
                    int fromIndex = count;
                    for (int i = 0; i < left; i++)
                    {
                        m_WriteBuffer[i] = m_WriteBuffer[fromIndex];
                        fromIndex++;
                    }
                    m_WriteBufferLength = left;
                    // The sample count on disk comes from the actual file length, at two bytes per
                    // sample.
                    m_FileDataLength = (int)m_FileStreamStore.Length / m_NumberOfBytePerSample;
                }
            }
            return ret;
        }
        /// <summary>
        /// Read a fixed number(BUFFER_SIZE) of points from the FileStream
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        private int ReadFromFile(int start, int end)
        {
            int ret = 0;
            // The end is clamped to samples already on disk, and one read never exceeds
            // BUFFER_SIZE samples.
            if (end > m_FileDataLength)
            {
                end = m_FileDataLength;
            }
            int reqCount = end - start;
            if (reqCount >= 0 )
            {
                int realStrart = start * m_NumberOfBytePerSample;
                if (reqCount > BUFFER_SIZE)
                {
                    reqCount = BUFFER_SIZE;
                }
                byte[] b = new byte[reqCount * m_NumberOfBytePerSample];
                bool lockAcquired = GetFileLock(1000);
                    if (!lockAcquired)
                        return ret;

                // A reopened stream uses FileName with default sharing, and the read buffer is
                // reallocated.
                if (! this.m_FileStreamStore.CanSeek ||  ! this.m_FileStreamStore.CanRead) // Usually this happens becaug FilestreamStore has become readonly
                {
                    m_FileStreamStore = new System.IO.FileStream(FileName, System.IO.FileMode.Open);
                    m_ReadBuffer = new short[BUFFER_SIZE];
                    
                }
                    m_FileStreamStore.Seek(start * m_NumberOfBytePerSample, SeekOrigin.Begin);
                    m_FileStreamStore.Read(b, 0, b.Length);
                    ReleaseFileLock();
                   Buffer.BlockCopy(b, 0, m_ReadBuffer, 0, reqCount * m_NumberOfBytePerSample);
                // Records which file index read-buffer slot 0 corresponds to, so later indices can
                // be made relative to it.
                m_ReadBufferStartIndex = start;
                m_ReadBufferLength = reqCount;
            }
            return ret;
        }

        /// <summary>
        /// This flag is checked and set under a monitor. Waiters poll every 30 ms
        /// and give up once the total exceeds the timeout.
        /// </summary>
        private bool GetFileLock(int timeOutMilliSecond)
        {
            bool ret = true;
            lock (this)
            {
                if (! m_IsFileLocked )
                {
                    m_IsFileLocked = true;
                    return true;
                }
            }

            int sleepTime = 30;
            int totalSlept = 0;
            do
            {
                Thread.Sleep(sleepTime);
                totalSlept += sleepTime;
                if (totalSlept > timeOutMilliSecond)
                {
                    return false;
                }
                lock (this)
                {
                    if (!m_IsFileLocked)
                    {
                        m_IsFileLocked = true;
                        return ret;
                    }
                }
                    
            } while (true);
        }
        private bool ReleaseFileLock()
        {
            lock (this)
            {
                m_IsFileLocked = false;
            }
            return true;
        }
        /// <summary>
        /// To be used on the Write buffer, which is only visible to this external module
        /// </summary>
        /// <param name="newData"></param>
        /// <param name="inSampleInterval"></param>
        /// <returns></returns>
        public bool AddData(List<short> newData, long  inSampleInterval)
        {
            bool ret = true;
            SampleInterval = inSampleInterval;
            // Pending data is flushed once adding the batch would pass half of BUFFER_SIZE. A
            // single batch larger than the free space still overflows the array.
            if ((m_WriteBufferLength + newData.Count) > BUFFER_SIZE / 2)
            {
                WriteToFile(m_WriteBufferLength);
            }
            foreach (short s in newData)
            {
                m_WriteBuffer[m_WriteBufferLength] = s;
                m_WriteBufferLength ++;
            }
            return ret;
        }
       /// <summary>
       /// Close the storage fiile . At this point the file may still be empty
       /// </summary>
       /// <returns></returns>
        public bool Close()
        {
            bool ret = false;
            if (m_FileStreamStore.CanSeek)
            {
                // Pending samples are written before the stream closes. The arrays shrink to one
                // element, so the buffer is unusable until reloaded.
                WriteToFile(m_WriteBufferLength);
                m_FileStreamStore.Flush();
                m_FileStreamStore.Close();
                m_WriteBuffer = new short[1];
                m_ReadBuffer = new short[1];
            }
            return ret;
        }

        /// <summary>
        /// This is hardware dependent.
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public int GetIndexFromTime(long time)
        {
            // Integer division truncates, e.g. time 1005, start 1000 and interval 10 give index 0.
            // A time before StartTime gives a negative index.
            return (int)((time - StartTime)/SampleInterval);
        }

        /// <summary>
        /// Get the long representation of the time for a given index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public double GetTimeFromIndex(int index)
        {
            return StartTime + index * SampleInterval;
        }

        /// <summary>
        /// Get the number of points from the vi=sual buffer
        /// Usualy m_ReadBuffer is used.
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="endIndex"></param>
        /// <returns></returns>
        public ShortDisplayChunk GetSubSampleArray(int startIndex, int endIndex, int numberOfPoints)
        {
            ShortDisplayChunk disp = new ShortDisplayChunk();
            if (startIndex > m_ReadBuffer.Length)
            {
                return disp;
            }
            if (startIndex > m_ReadBufferStartIndex + m_ReadBufferLength)
                return disp;
            if (endIndex > m_ReadBufferLength)
                endIndex = m_ReadBufferLength;
            int count = endIndex - startIndex;
            // Nothing is returned when fewer samples exist than the points requested.
            if (!(count < numberOfPoints))
            {
                if ( startIndex >= 0 && ! (endIndex > m_ReadBufferLength) )
                {
                    double div = ((double)(endIndex - startIndex)) / (double)numberOfPoints;
                    // Each bucket emits two values, min and max, so the bucket is doubled to keep
                    // the output near numberOfPoints. For example, 1000 samples for 100 points
                    // give 20-sample buckets and 100 values.
                    div = div * 2;//Mutiply by 2 to expand the envelope
                    int mIndex  = startIndex;
                    int MaxIndex = startIndex;
                    short min = m_ReadBuffer[startIndex];
                    short max = m_ReadBuffer[startIndex];
                    int dataCount = 0;
                    long clockTicks = (long)(div * SampleInterval);
                    disp.StartLongTime = StartTime + ((m_ReadBufferStartIndex + startIndex) * SampleInterval);
                    long clokcTimer = StartTime + ((m_ReadBufferStartIndex + startIndex) * SampleInterval);
                    for ( int i = startIndex; i < endIndex; i++)
                    {
                        short data = m_ReadBuffer[i];
                        if (data < min || dataCount == 0 )
                        {
                            min = data;
                            mIndex = i;
                        }
                        if (data > max || dataCount == 0)
                        {
                            max = data;
                            MaxIndex = i;
                        }
                        dataCount ++ ;
                        // A fractional bucket size closes once the count reaches or passes it.
                        if( dataCount >= div )
                        {
                            // Whichever of min and max came first in time is emitted first,
                            // keeping the envelope's shape.
                            if (mIndex > MaxIndex)
                            {
                                disp.DisplayDataChunk.Add(max);
                                disp.DisplayDataChunk.Add(min);
                            }
                            else
                            {
                                disp.DisplayDataChunk.Add(min);
                                disp.DisplayDataChunk.Add(max);
                            }
                            dataCount = 0;
                            clokcTimer += clockTicks;
                        }
                    }
                    disp.EndLongTime = clokcTimer;
                }
            }
            return disp;
        }

        /// <summary>
        /// Get a single raw data at a given time
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public short GetDataAtTime(long time)
        {
            short ret = 0;
            try
            {
                int index = GetIndexFromTime(time);
                if (index < 0 ) index = 0;
                // Indices past the disk data are served from the pending write buffer; an index
                // beyond it returns 0.
                if (index > m_FileDataLength)
                {
                    int wbIndex = index - m_FileDataLength;

                    if (wbIndex < m_WriteBufferLength)
                    {
                        ret = m_WriteBuffer[wbIndex];
                    }
                    return ret;
                }
                bool lockAcquired = GetFileLock(1000);
                if (!lockAcquired)
                    return ret;

                if (!this.m_FileStreamStore.CanSeek || !this.m_FileStreamStore.CanRead) // Usually this happens becaug FilestreamStore has become readonly
                {
                    m_FileStreamStore = new System.IO.FileStream(FileName, System.IO.FileMode.Open);
                    m_ReadBuffer = new short[BUFFER_SIZE];

                }
                long oldPosition = m_FileStreamStore.Position ;
                 m_FileStreamStore.Seek(index * m_NumberOfBytePerSample, SeekOrigin.Begin);
                    byte[] b = new byte[10];
                    m_FileStreamStore.Read(b, 0, m_NumberOfBytePerSample);
                    ReleaseFileLock();
                ret = BitConverter.ToInt16(b, 0);
                // The stream position is restored so appends that follow are not misplaced.
                m_FileStreamStore.Position = oldPosition;
            }
            catch (Exception e)
            {
                // Any exception is logged and the method returns 0.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.Debug, "FileBuffer-> GetDataAtTime()" + e);
            }
            return ret;
        }
        /// <summary>
        /// The Write buffer will be written to a file of  given name 
        /// </summary>
        /// <param name="fileName"></param>
        public void DumpBuffer(string fileName)
        {
            using (StreamWriter sw = File.CreateText("C:\\Temp\\Debug\\" + fileName + "_Read.csv"))
            {
                sw.WriteLine("Data , SampleRate = " + SampleInterval + ", Buffer Length =" + m_ReadBufferLength);
                for (int i = 0; i < m_ReadBufferLength; i++)
                    sw.WriteLine(m_ReadBuffer[i].ToString());
            }
            using (StreamWriter sw = File.CreateText("C:\\Temp\\Debug\\" + fileName + "_Write.csv"))
            {
                sw.WriteLine("Data , SampleRate = " + SampleInterval + ", Buffer Length =" + m_WriteBufferLength);
                for (int i = 0; i < m_WriteBufferLength; i++)
                    sw.WriteLine(m_WriteBuffer[i].ToString());
            }
        }
        /// <summary>
        /// Read the display series between two timings
        /// </summary>
        /// <param name="startTime"> Long representation of time</param>
        /// <param name="endTime"></param>
        /// <param name="numberOfPoints"></param>
        /// <returns></returns>
        public ShortDisplayChunk GetDisplaySeries(long startTime, long endTime, int numberOfPoints)
        {
            ShortDisplayChunk retun = new ShortDisplayChunk();
            if (startTime > endTime)
            {
                return retun;
            }
            if (startTime < StartTime)
            {
                startTime = StartTime;
            }
            if (endTime > EndTime)
            {
                endTime = EndTime;
            }
            // The point count is capped by the stored samples and by the samples the window spans.
            if (numberOfPoints > m_FileDataLength + m_WriteBufferLength)
            {
                numberOfPoints = m_FileDataLength + m_WriteBufferLength;
            }
            double delT = endTime - startTime;
            int totalMaxPoints = (int)(delT/SampleInterval);
            if (totalMaxPoints <  numberOfPoints)
            {
                numberOfPoints = totalMaxPoints;
            }
            // Calculate how many points to subsample from this chunk
            // Check if the start autper in read buffer
            int startIndex = GetIndexFromTime(startTime);
            if (startIndex < 0) startIndex = 0;
            int endIndex = GetIndexFromTime(endTime);
            if (endIndex > m_FileDataLength + m_WriteBufferLength)
            {
                endIndex = m_WriteBufferLength+ m_FileDataLength;
            }
            if ( numberOfPoints == 0 )   return retun;

            // This is integer division before conversion, so the fraction is lost; e.g. 1500 /
            // 1000 gives 1.
            double dataPerPoint =  (endIndex - startIndex) / numberOfPoints;
            
            // The pending write data is always copied into the read buffer first, so the fast path
            // covers only the unflushed tail.
            CopyWriteBufferToReadBuffer(0,m_WriteBufferLength);
         // If the first fase works, no need to got to the file system
              if ( startIndex >= m_ReadBufferStartIndex && ! (m_ReadBufferStartIndex + m_ReadBufferLength > endIndex))
              {
                  retun = GetSubSampleArray(startIndex - m_ReadBufferStartIndex,
                       endIndex - m_ReadBufferStartIndex, numberOfPoints);
                        return retun;
              }
              else
              {
                  // Load it form the file .
                  
                  int fileStart = 0;
                  int fileEnd = 0;
                  int bufferStart = 0;
                  int bufferEnd = 0;

                  if (startIndex < 0) startIndex = 0;
                  if (endIndex > m_FileDataLength + m_WriteBufferLength )  endIndex = m_WriteBufferLength + m_FileDataLength;

                  //Test Case 1:  1 file read
                  if (startIndex >= 0 && endIndex < m_FileDataLength)
                  {
                      fileStart = startIndex;
                      fileEnd = endIndex;
                      bufferStart = 0;
                      bufferEnd = 0;
                  }
                  //2:  1 File 1Buffer
                  else if (startIndex >= 0 && endIndex > m_FileDataLength)
                  {
                      fileStart = startIndex;
                      fileEnd = m_FileDataLength;
                      bufferStart = 0;
                      bufferEnd = endIndex - m_FileDataLength;
                  }
                  //3:  0 File from Buffer
                  else if (startIndex >= m_FileDataLength && endIndex < (m_FileDataLength + m_WriteBufferLength))
                  {
                      fileStart = 0;
                      fileEnd = 0;
                      bufferStart = startIndex - m_FileDataLength;
                      bufferEnd = endIndex- m_FileDataLength;
                  }
                  else
                    return retun;

                  bool  fileReadDone = false;
                int iteration = 0;
                  while (!fileReadDone)
                  {
                      int start = fileStart;
                      int end = fileEnd;
                      int requiredBufferLen =BUFFER_SIZE;
                      if ( end> (start + BUFFER_SIZE) ) // I.E. There are more datsa to be read
                      {
                          end = start + BUFFER_SIZE;
                      }
                      ReadFromFile(start,end);
                      int startRead = start - m_ReadBufferStartIndex;
                      int endRead = end - m_ReadBufferStartIndex;
                      int reqPoints = (int) ((endRead - startRead) / dataPerPoint);
                      ShortDisplayChunk disp1 = GetSubSampleArray(startRead, endRead, reqPoints);
                      
                      retun.AddRange(disp1);
                      // The loop stops after 51 iterations at most, whatever remains unread.
                      fileStart += endRead;
                      if ( fileStart >= fileEnd )
                      {
                          fileReadDone = true;
                      }
                      iteration++;
                      if ( iteration > 50)
                      {
                          break;
                      }
                  }
                  if (bufferStart != bufferEnd )
                  {
                      // The tail comes from the write buffer, which CopyWriteBufferToReadBuffer
                      // reduces by one when the count exceeds its length.
                      CopyWriteBufferToReadBuffer(0, bufferEnd);
                      int reqPoints1 = (int)(bufferEnd / dataPerPoint);
                      ShortDisplayChunk disp2 = GetSubSampleArray(0, bufferEnd, reqPoints1);
                        retun.AddRange(disp2);                      
                  }
                  // Only the start time is set; EndLongTime keeps whatever the appended chunks
                  // left.
                  retun.StartLongTime = startTime;
                  return retun;
              }
          
        }
        /// <summary>
        /// Ccopy the current v=write buffer to the vi8s8ible bufer after adding m_FIleDataLength
        /// IT doesnt write ti file
        /// </summary>
        /// <returns></returns>
        private bool CopyWriteBufferToReadBuffer(int start, int count)
        {
            if ( count > m_WriteBufferLength)
                count =  m_WriteBufferLength -1;
            if (count < 0)
                count = 0 ;

            Buffer.BlockCopy(m_WriteBuffer, start , m_ReadBuffer, 0, 
                count * m_NumberOfBytePerSample);
            // After this, read-buffer slot 0 maps to the first unflushed sample, which follows the
            // last sample on disk.
            m_ReadBufferStartIndex = m_FileDataLength;
            m_ReadBufferLength = count;
            return true;
        }

        public void ResetFileBuffer()
        {
            // Only the arrays are replaced; the lengths and the file stream are kept as they are.
            m_ReadBuffer = new short[BUFFER_SIZE];
            m_WriteBuffer = new short[BUFFER_SIZE];

        }

    }
}
