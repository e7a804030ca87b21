/*
 * Loads a waveform from a comma-separated text file into the chunk buffers inherited from
 * BaseSignal. The constructor reads the header once, through ReadFileHeader and
 * ReadCSVWaveformHeader, to set SampleRate and RecordLength, and it throws if the file is missing
 * or cannot be opened. Each ReadWaveform call reopens the file, seeks, parses up to one
 * DataChunkBuffer of samples and closes the file. It then updates MinValue/MaxValue, the high/low
 * levels and the decimated DisplayBuffer. ReadWaveform() starts at index 0 and ReadNextChunk
 * continues from ChunkEndIndex, and the plot fields carry state between calls, so chunk reads that
 * follow one another append to DisplayBuffer in order.
 */
#nullable disable
using System;
using System.IO;

namespace AppFrameWork
{
   public class CsvWfmFormat : BaseSignal, ISignal
   {

        #region private members

        private CsvWfmFileDescriptor m_FileDescriptor;   // File descriptor for waveform

        private FileStream m_RawFileStream;    // File Stream from where we will read data

        private StreamReader m_FileReader;  // Mandatory if we want to read RAW Waveform using file Stream

        private String m_FileName;                   // File name of the waveform to be read

        private bool m_LittleEndian = true;

        /// <summary>
        /// Number of samples folded into one max/min pair of DisplayBuffer; it is recomputed on
        /// each chunk read.
        /// </summary>
        private double m_PlotChunkLength;
        /// <summary>
        /// Next free slot in DisplayBuffer. Because it is a field, successive chunk reads keep
        /// appending pairs after the ones written before.
        /// </summary>
        private Int64 m_PlotChunkIndex;
        /// <summary>
        /// Samples at the end of the last chunk that did not fill a whole display bucket. The next
        /// chunk starts its first bucket short by this count.
        /// </summary>
        private Int64 m_PlotChunkOffset;

        #endregion

        #region public constructors

        //Constructor
        public CsvWfmFormat(String fileName)
        {
            Boolean ReturnVal = true;

            UpdateHighLow = true;
            UpdateMinMax = true;
            CreateDisplayBuffer = true;

            RecordLength = ChunkLength; //Initial loading...This will be overwritten when wintek fil is read

            //check if file exists!
            if (!File.Exists(fileName))
            {
                // The status text is shown, and the thread then blocks for 4000 ms before the
                // exception leaves the constructor.
                FWAppObj.FWHost.StatusMessage = "File Not Found " + fileName;
                System.Threading.Thread.Sleep(4000);

                throw new FileNotFoundException("File Not Found", fileName);
            }

            m_FileName = fileName;

            // ReadCSVWaveformHeader reports true even when parsing throws, so this branch is taken
            // only when the file cannot be opened.
            if (ReadFileHeader() == false)
            {
                FWAppObj.FWHost.StatusMessage = "Not a valid CSV file format " + fileName;
                System.Threading.Thread.Sleep(4000);

                throw new InvalidDataException(fileName + "is not a valid CSV Format");


            }
            else
            {
                //Updating Sample Rate, Trigger Position and  Record length
                SampleRate = m_FileDescriptor.SampleInterval;
                
                // The header parser fills only SampleInterval and RecordLength. TriggerPosition is
                // therefore always the descriptor default of 0, and RecordLength is 1000 when the
                // header has no record length line.
                TriggerPosition = m_FileDescriptor.TriggerPosition;
                RecordLength = m_FileDescriptor.RecordLength;

                // The reader was already closed inside ReadFileHeader; closing a StreamReader
                // again has no effect.
                CloseFile();

            }
            if (ReturnVal == false)
            {
                FWAppObj.FWHost.StatusMessage = "Not a valid CSV file format " + fileName;
                System.Threading.Thread.Sleep(4000);

                throw new InvalidDataException("Invalid Data Found");
            }
            
        }



        // This function create an File stream objects to handle data

        private Boolean OpenFileForReading()
        {
            Boolean returnVal = true;

            try
            {
               
                // Each call opens a new reader from the start of the file. Any exception, such as
                // a missing file or denied access, turns into a false return.
                m_FileReader = new StreamReader(m_FileName);


            }
            catch (Exception)
            {
                returnVal = false;

            }



            return returnVal;
        }


        //This Function will close any open file
        private Boolean CloseFile()
        {
            
                if (m_FileReader != null)
                {
                    m_FileReader.Close();
                }
                
           
         
            return true;
        }


        private Boolean ReadFileHeader()
        {

            Boolean returnVal = true;

            // Open the file

            if (OpenFileForReading() == false)
            {
                returnVal = false;
                
            }

            // Header parsing runs only on an opened reader, and the reader is closed on both paths
            // before returning.
            if (returnVal)
            {
                returnVal = ReadCSVWaveformHeader();
            }



            // If we are here The file open succeded

            // Read the Header


            CloseFile();
            return returnVal;
        }

        private Boolean ReadCSVWaveformHeader()
        {
            Boolean returnVal = true;
            
            // A fresh descriptor per header read discards earlier values, and any key missing from
            // the file keeps the descriptor default.
            m_FileDescriptor = new CsvWfmFileDescriptor();


            try
            {
                string strLine = "";

                // cnt counts lines since the last recognised key. More than 20 such lines in a row
                // stop the scan, so keys further down are not seen.
                int cnt = 0;

                while ((strLine = m_FileReader.ReadLine()) != null)
                {
                    // Lines with no comma count toward the limit. A line with a comma splits into
                    // at least two fields, so values[1] always exists below.
                    if (strLine.Contains(","))
                    {
                        string[] values = strLine.Split(',');

                        double val = 0;

                        // Keys are matched case-insensitively anywhere in the first field, for
                        // example "Sample Interval" or "record length:". An unparseable value
                        // leaves the default in place.
                        if (values[0].ToUpper().Contains("SAMPLE INTERVAL"))
                        {
                            val = 0;
                            cnt = 0;
                            if (double.TryParse(values[1], out val))
                            {
                                m_FileDescriptor.SampleInterval = val;
                            }
                        }
                        else if (values[0].ToUpper().Contains("RECORD LENGTH"))
                        {
                            val = 0;
                            cnt = 0;
                            if (double.TryParse(values[1], out val))
                            {
                                // The value is parsed as a double and truncated, so "1.0E+04"
                                // becomes 10000.
                                m_FileDescriptor.RecordLength = (long)val;
                            }
                        }
                        else
                        {
                            cnt++;
                            if (cnt > 20) { break; }
                        }

                        // The first line whose first two fields both parse as numbers is treated
                        // as the first data row and ends the header scan.
                        if (double.TryParse(values[0], out val) && double.TryParse(values[1], out val))
                        {
                            break;
                        }

                    }
                    else
                    {
                        cnt++;
                        if (cnt > 20) { break; }
                    }

                   
                }
            }

            catch (Exception ex)
            {
                // Exceptions are logged and returnVal stays true, so parsing errors leave the
                // defaults in place rather than failing the load.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "CSVWfmFormat : ReadCSVWaveformHeader", ex);

            }
            return returnVal;
        }



        #endregion

        #region Public Members

        //This function will read the wintek waveform according to the cursor position selected

        #region Waveform reading
        public override Boolean ReadWaveform()

        {
              // Restarts at sample 0 for a full buffer's worth. A start at 0 also forces the
              // min/max and high/low updates below.
              ChunkStartIndex = 0;

              return this.ReadWaveform(ChunkStartIndex, DataChunkBuffer.Length);
        }
      

        public override Boolean ReadWaveform(Int64 signalIndex)

        {

              return this.ReadWaveform(signalIndex, DataChunkBuffer.Length);
        }
      

        public override Boolean ReadNextChunk()
        {
            // Continues from the end index of the previous chunk; once that index reaches
            // RecordLength the call returns false.
            return ReadWaveform(ChunkEndIndex, DataChunkBuffer.Length);
        }
       

        public override Boolean ReadWaveform(Int64 readStartIndex, Int64 readLength)

        {
            try
            {
                if (OpenFileForReading() == false)
                {
                    return false;
                }



                // Progress is the start index as a percentage of RecordLength; for example, 5000
                // of 20000 gives 25.
                FWAppObj.FWHost.ProgressValue = (int) (((double) readStartIndex /RecordLength) * 100) ;
                FWAppObj.FWHost.StatusMessage = "Reading " + Name + " waveform for processing..";

                // A start at or past RecordLength closes the reader and returns false, which is
                // how reading past the end is reported.
                if (!(readStartIndex < RecordLength)) // In case user has requested an index which is greater than Record Length
                {
                    // Nothing Required Here for CSV as we have already parsed the complete file so closing it
                    CloseFile();
                    return false;
                }
                    

                
                ChunkStartIndex = readStartIndex; // Resetting the chunk start index

               
                #region CSV Specific
                {

                    // The seek position is DataStartOffset plus NumberOfBytesPerSample times the
                    // start index. With the descriptor defaults of 0 and 1, a start index of 1000
                    // seeks to byte 1000 of the file.
                    long bytePosition = m_FileDescriptor.DataStartOffset + m_FileDescriptor.NumberOfBytesPerSample * ChunkStartIndex;

                    double[] data = DataChunkBuffer;

                    m_FileReader.BaseStream.Seek(bytePosition, SeekOrigin.Begin);


                    // Example with a 1000-sample buffer: a full request gives ChunkEndIndex =
                    // start + 999 and ChunkLength 999, while a request for 300 gives ChunkLength
                    // 300.
                    if (readLength < data.Length) // This is done because the last chunk may be of lesser length
                    {
                        ChunkEndIndex = ChunkStartIndex + readLength;
                    }
                    else
                    {
                        ChunkEndIndex = ChunkStartIndex + (data.Length - 1); // As we start processing from index 0
                    }
                    ChunkLength = ChunkEndIndex - ChunkStartIndex; // Chunk End Index - Chunk Start Index

                    long length1 = ChunkLength;

                   // always calculate Min / Max and hi/Low if start offset is 0
                    bool updateValues = true;
                    if (UpdateMinMax || UpdateHighLow)
                    {
                        updateValues = true;
                    }

                    long numberOfBytes = length1 * m_FileDescriptor.NumberOfBytesPerSample;

                    double[] byteData = new double[numberOfBytes];
                    string line = "";
                    double cv = 0;
                    double hVal = 0;
                    double lVal = 0;
                    int i = 0;
                    // Each line yields at most one sample. A single field is parsed as the value;
                    // with two or more fields the last field is used, and only when the field
                    // before it also parses. Lines that fail either test are skipped without
                    // counting.
                    while(!m_FileReader.EndOfStream)
                    {
                        line = m_FileReader.ReadLine();
                        string[] values1 = line.Split(',');
                        if (values1.Length == 1)
                        {
                            if (double.TryParse(values1[values1.Length - 1], out cv))
                            {
                                data[i] = cv;
                                i++;
                            }
                        }
                        else if (values1.Length > 1)
                        {
                            if (double.TryParse(values1[values1.Length - 2], out hVal))
                            {
                                if (double.TryParse(values1[values1.Length - 1], out lVal))
                                {
                                    data[i] = lVal;
                                    i++;
                                }
                            }
                        }
                        // The counter i counts from 0 within this chunk and is compared with the
                        // chunk's own length, so the read stops at chunk end.
                        if (i > ChunkLength)
                        {
                            break;
                        }
                    }

                    // When the end of the file is reached, or more samples were read than the
                    // header declares (a file without a record length line keeps the default),
                    // RecordLength is set from the samples counted, so later start indexes are
                    // checked against this count.
                    if (m_FileReader.EndOfStream || RecordLength < ChunkStartIndex + i)
                    {
                        RecordLength = ChunkStartIndex + i;
                    }
                    // ChunkLength is replaced by the count actually stored. For a full 1000-sample
                    // buffer, the loop stops when i reaches 1000, one past ChunkLength 999.
                    ChunkLength = i;
                    length1 = i - 1;

                    CloseFile(); //We have all our data in buffer, close the file
                    #endregion // CSV Specific


                    #region MinMax Calculation
                  bool plotBuffer = false;

                    // The first chunk always refreshes min/max and the high/low levels, even when
                    // both update flags are off.
                    if (ChunkStartIndex == 0)
                    {
                        plotBuffer = true;
                    }
                    

                    if (UpdateMinMax || plotBuffer)
                    {
                        // Scanning starts from data[0], and the chunk result only widens the
                        // stored range. A NaN MinValue or MaxValue is treated as unset and
                        // replaced.
                        double min = data[0];
                        double max = data[0];
                        for (long jIndex = 0; jIndex < length1; jIndex++)
                        {
                            if (min > data[jIndex])
                            {
                                min = data[jIndex];
                            }
                            if (max < data[jIndex])
                            {
                                max = data[jIndex];
                            }
                        }
                        if (MinValue > min || double.IsNaN(MinValue))
                        {
                            MinValue = min;
                        }
                        if (MaxValue < max || double.IsNaN(MaxValue))
                        {
                            MaxValue = max;
                        }
                    }
                    #endregion //MinMax Calculation

                    #region HighLow Calculation
                    if (UpdateHighLow || plotBuffer)
                    {
                        CalculateVHighVLow();
                    }
                    #endregion
                    #region Display Buffer

                    //Update Plot Buffers
                    if (CreateDisplayBuffer && (RecordLength > DataChunkBuffer.Length))
                    {

                        // The display buffer is built only when the record is longer than one
                        // chunk buffer. Each pair of slots holds the max and min of
                        // m_PlotChunkLength samples, so DisplayBuffer.Length / 2 buckets span the
                        // record; 100000 samples into 2000 slots gives 100 samples per bucket.
                        m_PlotChunkLength = (2.0 * RecordLength) / DisplayBuffer.Length; // takes two points click in one

                        Int64 plotIndex = 0;

                        // With a carried offset, plotIndex counts only the samples after the
                        // first, short bucket. Then count full buckets follow, and the remainder
                        // Offset is kept for the next chunk. Example: 999 samples at 100 per
                        // bucket with no offset give count 9 and Offset 99.
                        if (m_PlotChunkOffset != 0)
                        {
                            plotIndex = (Int64)(length1 - (m_PlotChunkLength - m_PlotChunkOffset));
                        }
                        else
                        {
                            plotIndex = length1;
                        }

                        // Continuing the example: with Offset 99 carried over, the next chunk's
                        // first bucket takes 100 - 99 = 1 sample, and the 998 remaining samples
                        // give 9 buckets and a new Offset of 98.
                        Int64 plotindex_Even = (Int64)m_PlotChunkLength - m_PlotChunkOffset; // NUmber of points for min-max calculation

                        Int64 count = (Int64)(plotIndex / m_PlotChunkLength);

                        Int64 Offset = (Int64)(plotIndex % m_PlotChunkLength);

                        double max = DataChunkBuffer[0];
                        double min = DataChunkBuffer[0];
                        Int64 index = 0;
                        if (m_PlotChunkOffset != 0)
                        {
                            //Plot the initial chunk using the existing offset
                            for (int jj = 0; jj < plotindex_Even; jj++)
                            {

                                if (DataChunkBuffer[index] > max)
                                {
                                    max = DataChunkBuffer[index];
                                }

                                if (DataChunkBuffer[index] < min)
                                {
                                    min = DataChunkBuffer[index];
                                }
                                index++;
                            }

                            // Pairs are written only while m_PlotChunkIndex is below
                            // DisplayBuffer.Length; later buckets are scanned but dropped.
                            if (m_PlotChunkIndex < DisplayBuffer.Length)
                            {
                                DisplayBuffer[m_PlotChunkIndex++] = max;
                                DisplayBuffer[m_PlotChunkIndex++] = min;
                            }
                        }


                        for (Int64 cIndex = 0; cIndex < count; cIndex++)
                        {
                            // Each bucket restarts its max and min from its first sample. Near the
                            // end of DataChunkBuffer the scan stops at the buffer's length, and
                            // the pair keeps what it has.
                            if (index < DataChunkBuffer.Length)
                            {
                                max = DataChunkBuffer[index];
                                min = DataChunkBuffer[index];
                            }


                            for (int jIndex = 0; jIndex < m_PlotChunkLength; jIndex++)
                            {
                                if (index >= DataChunkBuffer.Length)
                                {
                                    break;
                                }
                                else if (DataChunkBuffer[index] > (max))
                                {
                                    max = DataChunkBuffer[index];
                                }
                                else if (DataChunkBuffer[index] < min)
                                {
                                    min = DataChunkBuffer[index];
                                }
                                
                                index++;
                               
                            }
                            if (m_PlotChunkIndex >= DisplayBuffer.Length)
                            {
                                break;
                            }

                            DisplayBuffer[m_PlotChunkIndex++] = max;
                            DisplayBuffer[m_PlotChunkIndex++] = min;

                        }
                        m_PlotChunkOffset = Offset;
                    }
                    #endregion

                }

                return true;
            }
            catch (Exception ex)
            {
                // Any failure while reading closes the reader and rethrows, so ReadWaveform either
                // returns a bool or throws.
                CloseFile();

                throw ex;
            }
        }


        #endregion

        #endregion

	}

}
