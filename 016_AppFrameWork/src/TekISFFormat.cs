/*
 * Reads ISF waveform files. The constructor checks the path, parses the ASCII header into a
 * TekWfmFileDescriptor and copies the sample interval and trigger position to the base class;
 * samples are decoded later, one chunk per ReadWaveform call, into DataChunkBuffer. Each read
 * opens the file, seeks to the curve offset plus the sample offset, decodes and scales the
 * samples, then closes the file, so no handle stays open between calls. Decoded chunks update the
 * running MinValue and MaxValue and, for records longer than one chunk, add max/min pairs to
 * DisplayBuffer. Those pairs depend on fields that persist between calls, so they line up only
 * when chunks are read in order through ReadWaveform() and then ReadNextChunk().
 */
using System;
using System.IO;
using System.Text;

using System.Threading;
namespace AppFrameWork
{
    /// <summary>
    /// Decodes one ISF file for the BaseSignal pipeline. The path and the parsed header last as
    /// long as the object, while the reader and stream exist only during one header parse or one
    /// chunk read.
    /// </summary>
    public class TekISFFormat : BaseSignal, ISignal
    {
        /// <summary>
        /// Filled once by the header parse in the constructor; every ReadWaveform call reads the
        /// sample width, record length, scaling and curve offset from it.
        /// </summary>
        private TekWfmFileDescriptor m_FileDescriptor;
        /// <summary>
        /// Recreated by every OpenFileForReading and closed by CloseFile; the null check on the
        /// reader alone guards both closes.
        /// </summary>
        private BinaryReader m_FileReader;
        private FileStream m_RawFileStream;
        private string m_FileName;
        /// <summary>
        /// Set from the header's byte-order token: true when that token contains MSB. When true,
        /// 2-byte samples and GetInt32 treat the first byte as the most significant, and GetDouble
        /// reverses its eight bytes.
        /// </summary>
        private bool m_LittleEndian = true;
        /// <summary>
        /// Number of samples summarized by each max/min pair in DisplayBuffer; recomputed on every
        /// read from RecordLength and the DisplayBuffer size, and may be fractional.
        /// </summary>
        double m_PlotChunkLength;
        /// <summary>
        /// Next write position in DisplayBuffer. It grows by two per pair, and no method in this
        /// class resets it, so it carries over from one chunk read to the next.
        /// </summary>
        long m_PlotChunkIndex = 0;
        /// <summary>
        /// Number of samples left at the end of the previous chunk that did not fill a whole pair;
        /// the next chunk uses it to size its first, completing pair.
        /// </summary>
        long m_PlotChunkOffset = 0;
        /// <summary>
        /// When true, the failure paths skip the host status message and its four-second pause, and
        /// only throw.
        /// </summary>
        public bool CalledFromBRIVATRAFormat = false;

       
        /// <summary>
        /// Checks run in this order: the file exists, the name ends in .ISF (compared after
        /// upper-casing, so "a.isf" passes), then the header parses. Each failure throws
        /// FileNotFoundException or InvalidDataException. On success only SampleRate and
        /// TriggerPosition reach the base class; no samples are read until ReadWaveform.
        /// </summary>
        public TekISFFormat(string fileName, bool isCalledFromBRIVATRAFmt = false)
        {
            CalledFromBRIVATRAFormat = isCalledFromBRIVATRAFmt;

            m_FileDescriptor = new TekWfmFileDescriptor();
            bool retValue = true;

            // Turns on min/max tracking, high/low calculation and display decimation by default;
            // ReadWaveform checks these flags on every chunk.
            UpdateHighLow = true;
            UpdateMinMax = true;
            CreateDisplayBuffer = true;


            if (!File.Exists(fileName))
            {
                if (!CalledFromBRIVATRAFormat)
                {
                    FWAppObj.FWHost.StatusMessage = "File Not Found " + fileName;
                    // Keeps the status message on screen for four seconds before the exception
                    // leaves the constructor.
                    Thread.Sleep(4000);
                }

                throw new FileNotFoundException("File Not Found", fileName);
            }

            if (!fileName.ToUpper().EndsWith(".ISF"))
            {
                if (!CalledFromBRIVATRAFormat)
                {
                    FWAppObj.FWHost.StatusMessage = "File format error " + fileName;
                    Thread.Sleep(4000);
                }

                // A wrong extension raises the same exception type as a missing file, so a caller
                // catching FileNotFoundException sees both cases.
                throw new FileNotFoundException("Wrong file format", fileName);
            }
            // Stored before ReadFileHeader because OpenFileForReading opens m_FileName.
            m_FileName = fileName;

            if (!ReadFileHeader())
            {
                if (!CalledFromBRIVATRAFormat)
                {

                    FWAppObj.FWHost.StatusMessage = fileName + " is not a valid Tektronix WFM Format";
                    Thread.Sleep(4000);
                }

                throw new InvalidDataException(fileName + "is not a valid Tektronix WFM Format");

            }
            // SampleRate receives the parsed sample interval unchanged, not its reciprocal. That
            // is the XIN value, or 1e-9 when the header has no usable XIN.
            SampleRate = m_FileDescriptor.SampleInterval;
            TriggerPosition = m_FileDescriptor.TriggerPosition;
            // ReadFileHeader has already closed the file; closing again has no further effect
            // because disposing a closed reader or stream does nothing.
            CloseFile();

            if (!retValue)
            {
                throw new InvalidDataException("Invalid Data Found");
            }

        }
        //Reads the waveform header information from the waveform file
        private bool ReadFileHeader()
        {
            bool retValue = true;

            if (!OpenFileForReading())
            {
                retValue = false;
            }

            if (retValue)
            {
                retValue = this.ReadWaveformHeader();
            }
            CloseFile();

            return retValue;
        }

        /// <summary>
        /// Parses the ASCII preamble. After a leading ':', characters are collected up to and
        /// including the first '#', upper-cased, split on ';' and matched field by field. The
        /// length prefix after '#' is then skipped, so OffsetToCurveBuffer lands on the first
        /// sample byte. A field that is absent, or whose value is not a single space-separated
        /// word, keeps the default set below.
        /// </summary>
        private bool ReadWaveformHeader()
        {
            bool retValue = true;
            
            int headerOffset = 0;
            bool isHeaderPresent = false;
            char currentData;
            string fileHeader = "";
            // The first character must be ':'; anything else closes the file and throws before any
            // descriptor field changes.
            if (m_FileReader.ReadChar() != ':')
            {
                CloseFile();
                if (!CalledFromBRIVATRAFormat)
                {
                    FWAppObj.FWHost.StatusMessage = "File format error " + m_FileName;
                    Thread.Sleep(4000);
                }
                throw new FileNotFoundException("File format error", m_FileName);
            }
            // One character is read per pass, so the '#' becomes the last character of fileHeader
            // and the stream is left just past it.
            do
            {

                currentData = m_FileReader.ReadChar();
                fileHeader = fileHeader + currentData;
                if (currentData == '#')
                {
                    isHeaderPresent = true;
                }
                // The cap of 2000 characters bounds the scan when there is no '#'; a longer
                // preamble is rejected the same way as one without '#'.
                headerOffset++;
            }
            //Looking for the header till we found the preferred symbol '#' or headerOffset ==2000
            while (!(isHeaderPresent == true || headerOffset == 2000));

            //Incase the symbol is not available, we thrown fileIO exception.
            if (isHeaderPresent == false)
            {
                CloseFile();
                throw new FileNotFoundException("File format error", m_FileName);
            }
            fileHeader = fileHeader.ToUpper();
            // Each ';'-separated field becomes one token. Keys are matched with Contains, so any
            // token that contains the key text counts, including longer names that embed it.
            string[] tokens = fileHeader.Split(';');

            // Defaults for fields the header may omit. They are set before the token loop, so a
            // missing field never keeps a value from the descriptor's constructor;
            // YVerticalDivison, for example, becomes 0 instead of 1.
            m_FileDescriptor.NumberOfBytesPerSample = 1;
            m_FileDescriptor.RecordLength = 10000;
            m_FileDescriptor.SampleInterval = 1.0e-9;
            m_FileDescriptor.YMult = 1.0;
            m_FileDescriptor.YOffset = 0;
            m_FileDescriptor.TriggerPosition = 0;
            m_FileDescriptor.YVerticalDivison = 0;

            // Reset on every parse; only a BYT_O token without MSB turns it false.
            m_LittleEndian = true;

            bool binary_data = true;
            string szValue;
            for (int i = 0; i < tokens.Length; i++)
            {
                // The record length is taken only when its value has at least two characters, so
                // GetValue's "0" fallback and any single-digit count keep the 10000 default. An
                // unparsable value makes TryParse store 0, and then every ReadWaveform call
                // returns false.
                if (tokens[i].Contains("NR_P"))
                {
                    GetValue(tokens[i], out szValue);

                    if (szValue.Length > 1)
                    {
                        long recordlength = 1000;
                        Int64.TryParse(szValue, out recordlength);
                        m_FileDescriptor.RecordLength = recordlength;
                    }
                }
                // Unlike the other fields this accepts a one-character value, which a byte width
                // needs. It also accepts GetValue's "0" fallback; a width below 1 is rejected
                // later in ReadWaveform.
                if (tokens[i].Contains("BYT_N"))
                {
                    GetValue(tokens[i], out szValue);

                    if (szValue.Length >= 1)
                    {
                        int nobytespersample = 1;
                        Int32.TryParse(szValue, out nobytespersample);
                        m_FileDescriptor.NumberOfBytesPerSample = nobytespersample;
                    }
                }

                if (tokens[i].Contains("ENC"))
                {
                    if (tokens[i].Contains("BIN"))
                    {
                        binary_data = true;
                    }
                    else
                    {
                        binary_data = false;
                    }
                }
                // MSB sets m_LittleEndian to true and any other order sets it to false; when it is
                // true, ReadWaveform's 2-byte branch reads the first byte as the high byte.
                if (tokens[i].ToUpper().Contains("BYT_O"))
                {
                    if (tokens[i].ToUpper().Contains("MSB"))
                    {
                        m_LittleEndian = true;
                    }
                    else
                    {
                        m_LittleEndian = false;
                    }
                }

                // YMU, YOF and XIN are short keys, so longer tokens containing those letters also
                // match. The YMU value becomes the multiplier for every raw sample.
                if (tokens[i].Contains("YMU"))
                {
                    GetValue(tokens[i], out szValue);

                    if (szValue.Length > 1)
                    {
                        double yMult = 1;
                        // TryParse overwrites the initial 1 with 0 on failure, so an unparsable
                        // multiplier makes every scaled sample equal YOffset.
                        double.TryParse(szValue, out yMult);
                        m_FileDescriptor.YMult = yMult;
                    }
                }
                if (tokens[i].ToUpper().Contains("XIN"))
                {
                    GetValue(tokens[i], out szValue);

                    if (szValue.Length > 1)
                    {
                        double xin = 1;
                        double.TryParse(szValue, out xin);
                        m_FileDescriptor.SampleInterval = xin;
                    }
                }

                if (tokens[i].Contains("YOF"))
                {

                    GetValue(tokens[i], out szValue);

                    if (szValue.Length > 1)
                    {
                        double nTemp = 1;
                        double.TryParse(szValue, out nTemp);
                        m_FileDescriptor.YOffset = nTemp;
                    }
                }

                // Stored as TriggerPosition, which the constructor later copies to the base class;
                // a missing or one-character value leaves 0.
                if (tokens[i].Contains("XZE"))
                {
                    double triggerPos = 0;
                    GetValue(tokens[i], out szValue);

                    if (szValue.Length > 1)
                    {
                        double.TryParse(szValue, out triggerPos);
                        m_FileDescriptor.TriggerPosition = triggerPos;
                    }

                }

                // TriggerDelay is not reset with the other defaults, but each object builds a new
                // descriptor, so a header without HDELAY leaves the initial 0.
                if (tokens[i].Contains("HDELAY"))
                {
                    GetValue(tokens[i], out szValue);

                    if (szValue.Length > 1)
                    {
                        double triggerdelay = 0;
                        double.TryParse(szValue, out triggerdelay);
                        m_FileDescriptor.TriggerDelay = triggerdelay;
                    }
                }

            }

            // After '#' comes one digit that gives how many length digits follow. For a prefix
            // like #520000, the '5' is read here, the loop below skips the five characters
            // "20000", and the stream then sits on the first sample byte.
            szValue = "";
            szValue += (m_FileReader.ReadChar()).ToString();
            int numberofbyte = 0;
            Int32.TryParse(szValue, out numberofbyte);
            // If that character is not a digit, or is '0', its character code is used as the digit
            // count instead.
            if (numberofbyte == 0)
            {
                numberofbyte = m_FileReader.ReadChar();
            }

            int charsRead = 0;
            szValue = "";
            // The skipped digits give the byte count of the sample block. The sample count used
            // later comes from the NR_P field, not from these digits.
            do
            {
                szValue += (m_FileReader.ReadChar()).ToString();
                charsRead++;
            }
            while (charsRead < numberofbyte);


            // The stream position after the prefix is the file offset of the first sample;
            // ReadWaveform seeks relative to this value.
            this.m_FileDescriptor.OffsetToCurveBuffer = (int)m_RawFileStream.Position;
            return retValue;
        }

        /// <summary>
        /// Opens read-only with FileShare.ReadWrite, so a file that another process still has open
        /// for writing can be read. Any exception becomes a false return.
        /// </summary>
        private bool OpenFileForReading()
        {
            bool retValue = true;
            try
            {
                m_RawFileStream = new FileStream(m_FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                m_FileReader = new BinaryReader(this.m_RawFileStream);
            }
            catch (Exception)
            {
                retValue = false;
            }
            return retValue;
        }

        /// <summary>
        /// Closes the reader and then the stream when a reader exists. The fields keep the closed
        /// objects, so later calls close them again with no further effect. Always returns true.
        /// </summary>
        private bool CloseFile()
        {
            if (m_FileReader != null)
            {
                this.m_FileReader.Close();
                this.m_RawFileStream.Close();
            }

            return true;
        }

        /// <summary>
        /// Decodes one chunk starting at sample readStartIndex into DataChunkBuffer, updates the
        /// running min/max and high/low, and appends display pairs. Returns false if the file
        /// cannot be opened or readStartIndex is at or past RecordLength, and true after a full
        /// decode; a short or inconsistent file throws.
        /// </summary>
        public override bool ReadWaveform(long readStartIndex, long readLength)
        {
            try
            {
                if (!OpenFileForReading())
                {
                    return false;
                }

                // The base RecordLength is refreshed from the header on every read; the bounds
                // checks below use it.
                this.RecordLength = m_FileDescriptor.RecordLength;

                
                // Progress is the start position as a percentage of the record: starting at sample
                // 50000 of 200000 reports 25.
                FWAppObj.FWHost.ProgressValue = (int)(((double)readStartIndex / RecordLength) * 100.0);
                FWAppObj.FWHost.StatusMessage = "Reading " + Name + " waveform for processing..";

                // A start at or past the end returns false, which ends a ReadNextChunk loop after
                // the last chunk.
                if ((readStartIndex >= RecordLength))
                {
                    CloseFile();
                    return false;
                }

                this.ChunkStartIndex = readStartIndex;
                // Byte position of the first requested sample is the curve offset plus width times
                // index. For example, offset 900, 2-byte samples and index 4096 give 900 + 8192 =
                // 9092.
                long FSeek = m_FileDescriptor.OffsetToCurveBuffer + (m_FileDescriptor.NumberOfBytesPerSample * ChunkStartIndex);
                double[] WorkBuffer = DataChunkBuffer;

                m_FileReader.BaseStream.Seek(FSeek, SeekOrigin.Begin);

                // Checking again because the last chunk may be less than the requested amount
                if (readLength >= WorkBuffer.Length)
                {
                    ChunkEndIndex = ChunkStartIndex + (WorkBuffer.Length) - 1;
                }
                else
                {
                    ChunkEndIndex = ChunkStartIndex + readLength;
                }

                // When the tentative end passes RecordLength it is clipped to RecordLength;
                // otherwise it becomes start plus the full buffer length, whatever readLength was.
                // With RecordLength 10000 and a 4096 buffer, start 0 gives end 4096, while start
                // 8192 gives a tentative 12287 that is clipped to 10000, so the last chunk holds
                // 1808 samples.
                if (RecordLength < ChunkEndIndex)
                {
                    ChunkEndIndex = RecordLength;
                }
                else
                {
                    ChunkEndIndex = ChunkStartIndex + WorkBuffer.Length;
                }
                // ChunkEndIndex is exclusive, so ChunkLength is the number of samples decoded, and
                // ReadNextChunk starts exactly at ChunkEndIndex.
                this.ChunkLength = ChunkEndIndex - ChunkStartIndex;

                long cnt = ChunkLength;

                bool IsBoundaryValues = true;

                if (this.UpdateMinMax || this.UpdateHighLow)
                {
                    IsBoundaryValues = true;
                }

                // The chunk must fit in both the bytes left after FSeek and the int range that
                // ReadBytes needs, and a zero or negative width is rejected. A header that
                // declares more samples than the file holds therefore fails here rather than
                // decoding a short array.
                long xChunkLength = cnt * m_FileDescriptor.NumberOfBytesPerSample;
                if (m_FileDescriptor.NumberOfBytesPerSample < 1 ||
                    xChunkLength > m_FileReader.BaseStream.Length - FSeek ||
                    xChunkLength > int.MaxValue)
                {
                    throw new InvalidDataException(m_FileName + " does not contain the samples declared in its header");
                }
                byte[] byteArray = m_FileReader.ReadBytes((int)xChunkLength);

                double ymult = m_FileDescriptor.YMult;
                double yOFFset = m_FileDescriptor.YOffset;
                double sampleValue = 0;
                int yIndex = 0;

                bool CalculateMinMax = false;

                // Each width is decoded as a signed integer and scaled as raw * YMult + YOffset
                // into the chunk buffer.
                if (m_FileDescriptor.NumberOfBytesPerSample == 2)
                {
                    for (long i = 0; i < cnt; i++)
                    {
                        // When m_LittleEndian is true the first byte is the high byte: bytes 0xFF,
                        // 0x38 give 0xFF38, which the short cast turns into -200. When it is false
                        // the two bytes are taken the other way round.
                        if (m_LittleEndian)
                            sampleValue = (short)((byteArray[yIndex] << 8) | byteArray[yIndex + 1]);
                        else
                            sampleValue = (short)((byteArray[yIndex + 1] << 8) | byteArray[yIndex]);
                        WorkBuffer[i] = sampleValue * ymult + yOFFset;
                        yIndex += 2;
                    }
                }
                else if (m_FileDescriptor.NumberOfBytesPerSample == 4)
                {
                    // Four-byte samples always treat the first byte as the least significant,
                    // whatever m_LittleEndian says. Shifting the top byte overflows into the sign
                    // bit, so bytes 00 00 00 80 give int.MinValue.
                    for (int i = 0; i < cnt; i++)
                    {
                        sampleValue = (byteArray[yIndex]) + (byteArray[yIndex + 1] << 8) + (byteArray[yIndex + 2] << 16) + (byteArray[yIndex + 3] << 24);
                        WorkBuffer[i] = sampleValue * ymult + yOFFset;
                        yIndex += 4;
                    }
                }
                else
                {
                    // Any width other than 2 or 4 lands here, and the first cnt bytes are each
                    // taken as one signed sample: 200 becomes -(256 - 200) = -56.
                    for (long i = 0; i < cnt; i++)
                    {
                        sampleValue = byteArray[i];

                        if (sampleValue >= 128)
                            sampleValue = -(256 - sampleValue);

                        WorkBuffer[i] = sampleValue * ymult + yOFFset;
                    }
                }
                // The file is closed as soon as the bytes are in memory; the statistics below work
                // on the buffer alone.
                CloseFile();

                CalculateMinMax = false;
                // The first chunk always updates min/max and high/low, even when the Update flags
                // are off, so a signal read with those flags cleared still gets values from its
                // opening chunk.
                if (this.ChunkStartIndex == 0)
                {
                    CalculateMinMax = true;
                }

                if (this.UpdateMinMax || CalculateMinMax)
                {
                    // This chunk's extremes start from its first sample and are then merged into
                    // the running MinValue and MaxValue; a running value that is NaN is replaced
                    // outright.
                    double min = WorkBuffer[0];
                    double max = WorkBuffer[0];

                    for (long i = 0; i < cnt; i++)
                    {
                        //Capture Vmax, Vmin. Will also be used to caliate High and low
                        if (min > WorkBuffer[i])
                        {
                            min = WorkBuffer[i];

                        }
                        if (max < WorkBuffer[i])
                        {
                            max = WorkBuffer[i];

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


                if (this.UpdateHighLow || CalculateMinMax)
                {
                    // Runs after the min/max merge, on the same condition of the flag or the first
                    // chunk.
                    this.CalculateVHighVLow();
                }


                // Decimation runs only for records longer than one chunk buffer; a record that
                // fits in one chunk leaves DisplayBuffer untouched here.
                if (CreateDisplayBuffer && (RecordLength > DataChunkBuffer.Length))
                {

                    // With RecordLength 1,000,000 and a 2000-entry DisplayBuffer, each max/min
                    // pair summarizes 1000 samples.
                    m_PlotChunkLength = (double)(2 * RecordLength) / DisplayBuffer.Length;
                    //RecordLength * 2 : We Need min max which will increase the total buffer length by 2. 
                    //Gather min, max and store in the display buffer
                    long loopchunklen = 0;

                    // A nonzero offset means the previous chunk ended partway through a pair. The
                    // first plotChunkLen samples here (m_PlotChunkLength minus the offset)
                    // complete that pair and are left out of the whole pairs counted next.
                    if (m_PlotChunkOffset != 0)
                    {
                        loopchunklen = (long)(cnt - (m_PlotChunkLength - m_PlotChunkOffset));
                    }
                    else
                        loopchunklen = cnt;

                    long plotChunkLen = (long)m_PlotChunkLength - m_PlotChunkOffset;
                    // For example, cnt 4096 and 1000 samples per pair with no offset give 4 whole
                    // pairs and a remainder of 96. The next chunk then completes that pair with
                    // 904 samples and splits the other 3192 into 3 pairs, leaving 192.
                    long loopcounter = (long)(loopchunklen / m_PlotChunkLength);
                    long reminder = (long)(loopchunklen % m_PlotChunkLength);
                    // Extremes start from the buffer's first sample. The completing pair is built
                    // only from this chunk's samples, because the previous chunk's leftover is
                    // carried as a count, not as values.
                    double chunkMax = DataChunkBuffer[0];
                    double chunkMin = DataChunkBuffer[0];
                    long arruypoiner = 0;
                    if (m_PlotChunkOffset != 0)
                    {


                        for (int j = 0; j < plotChunkLen; j++)
                        {
                            if (DataChunkBuffer[arruypoiner] > chunkMax)
                            {
                                chunkMax = DataChunkBuffer[arruypoiner];
                            }
                            if (DataChunkBuffer[arruypoiner] < chunkMin)
                            {
                                chunkMin = DataChunkBuffer[arruypoiner];
                            }
                            arruypoiner++;
                        }

                        // Writes stop once m_PlotChunkIndex reaches the end of DisplayBuffer; each
                        // pair is stored max first, then min.
                        if (m_PlotChunkIndex < DisplayBuffer.Length)
                        {
                            DisplayBuffer[m_PlotChunkIndex++] = chunkMax;
                            DisplayBuffer[m_PlotChunkIndex++] = chunkMin;

                        }
                    }

                    for (long i = 0; i < loopcounter; i++)
                    {
                        // Each whole pair restarts its extremes from its own first sample, while
                        // arruypoiner continues from where the previous pair ended.
                        if (arruypoiner < DataChunkBuffer.Length)
                        {
                            chunkMax = DataChunkBuffer[arruypoiner];
                            chunkMin = DataChunkBuffer[arruypoiner];

                        }

                        // Scans up to m_PlotChunkLength samples and stops early at the end of
                        // DataChunkBuffer. Because j is compared with the fractional length, a
                        // length of 1000.5 gives 1001 passes.
                        for (int j = 0; j < m_PlotChunkLength; j++)
                        {
                            if ((arruypoiner >= DataChunkBuffer.Length))
                            {
                                break;
                            }
                            else if (DataChunkBuffer[arruypoiner] > chunkMax)
                            {
                                chunkMax = DataChunkBuffer[arruypoiner];
                            }
                            else if (DataChunkBuffer[arruypoiner] < chunkMin)
                            {
                                chunkMin = DataChunkBuffer[arruypoiner];
                            }
                            arruypoiner++;
                        }

                        if (m_PlotChunkIndex < DisplayBuffer.Length)
                        {
                            DisplayBuffer[m_PlotChunkIndex++] = chunkMax;
                            DisplayBuffer[m_PlotChunkIndex++] = chunkMin;

                        }

                    }
                    // The leftover sample count is saved for the next chunk; the extremes of the
                    // partial pair are not kept.
                    m_PlotChunkOffset = reminder;
                }

            }
            catch (Exception e)
            {
                // The file is closed on any failure before the exception goes back to the caller.
                CloseFile();
                throw e;

            }

            return true;
        }
        /// <summary>
        /// Restarts at sample 0 and reads one full buffer. The display decimation fields are not
        /// reset here, so they continue from any earlier pass.
        /// </summary>
        public override bool ReadWaveform()
        {
            ChunkStartIndex = 0;
            return this.ReadWaveform(ChunkStartIndex, DataChunkBuffer.Length);
        }
        /// <summary>
        /// Reads one buffer's worth of samples starting at the given sample index.
        /// </summary>
        public override bool ReadWaveform(long signalIndex)
        {

            return this.ReadWaveform(signalIndex, DataChunkBuffer.Length);

        }
        /// <summary>
        /// Continues from the previous chunk's exclusive end; after samples 0 to 4095 the next read
        /// starts at 4096. Once the end reaches RecordLength, this returns false.
        /// </summary>
        public override bool ReadNextChunk()
        {
            return this.ReadWaveform(ChunkEndIndex, DataChunkBuffer.Length);
        }

        /// <summary>
        /// Builds an 8-byte double from byteArray at start. With m_LittleEndian true the bytes are
        /// reversed first; otherwise they are copied as they are, and BitConverter reads them in
        /// the machine's byte order. Indexes outside the array give 0 instead of an exception.
        /// </summary>
        private double GetDouble(Byte[] byteArray, int start)
        {
            Byte[] data = new Byte[8];
            double retValue = 0;
            try
            {
                if (m_LittleEndian)
                {
                    data[0] = (byteArray[start + 7]);
                    data[1] = (byteArray[start + 6]);
                    data[2] = (byteArray[start + 5]);
                    data[3] = (byteArray[start + 4]);
                    data[4] = (byteArray[start + 3]);
                    data[5] = (byteArray[start + 2]);
                    data[6] = (byteArray[start + 1]);
                    data[7] = (byteArray[start + 0]);

                }
                else
                {
                    data[0] = (byteArray[start + 0]);
                    data[1] = (byteArray[start + 1]);
                    data[2] = (byteArray[start + 2]);
                    data[3] = (byteArray[start + 3]);
                    data[4] = (byteArray[start + 4]);
                    data[5] = (byteArray[start + 5]);
                    data[6] = (byteArray[start + 6]);
                    data[7] = (byteArray[start + 7]);
                }

                retValue = BitConverter.ToDouble(data, 0);
            }
            catch (Exception)
            {
                // Incase of any error. Just card the value
                retValue = 0;
            }

            return retValue;

        }
        /// <summary>
        /// With m_LittleEndian true the first byte is the most significant; otherwise it is the
        /// least. An out-of-range index is swallowed and whatever was built before it is returned,
        /// so a truncated read can give a partial value rather than 0.
        /// </summary>
        private Int32 GetInt32(Byte[] byteArray, int start)
        {
            Int32 result = 0;
            try
            {
                if (m_LittleEndian)
                {

                    result = (byteArray[start + 3]);
                    result += (byteArray[start + 2]) << 8;
                    result += (byteArray[start + 1]) << 16;
                    result += (byteArray[start + 0]) << 24;

                }
                else
                {
                    result = (byteArray[start + 0]);
                    result += (byteArray[start + 1]) << 8;
                    result += (byteArray[start + 2]) << 16;
                    result += (byteArray[start + 3]) << 24;
                }
            }
            catch (Exception)
            {
            }
            return result;
        }

        //Converts bytes from the byte array to an ASCII string
        private String GetString(Byte[] byteArray, int start, int numberOfBytes)
        {

            Encoding enc = System.Text.Encoding.ASCII;
            Byte[] data = new Byte[numberOfBytes];
            try
            {
                Buffer.BlockCopy(byteArray, start, data, 0, numberOfBytes);
            }
            catch (Exception)
            {
            }
            return enc.GetString(data);
        }
        /// <summary>
        /// Reads two bytes with the first as the low byte, whatever m_LittleEndian says: 0x34, 0x12
        /// give 0x1234. There is no range guard, so an index past the array throws.
        /// </summary>
        private UInt16 GetUShort(Byte[] byteArray, int start)
        {
            UInt16 valbytesize = (byteArray[start]);
            valbytesize += (UInt16)((byteArray[start + 1]) << 8);


            return valbytesize;

        }


        /// <summary>
        /// Returns the text after the single space in "NAME value": for "NR_PT 10000", val is
        /// "10000". A token with no space or more than one, including a leading space as in " NR_PT
        /// 10000", yields "0". The return value is always true.
        /// </summary>
        private bool GetValue(string strData, out string val)
        {
            string[] tokens = strData.Split(' ');
            val = "0";
            if (tokens.Length == 2)
            {
                val = tokens[1];
            }

            return true;
        }


    }

    /// <summary>
    /// Holds parsed header values plus fixed byte offsets. The ISF reader sets the sample width,
    /// record length, sample interval, scaling, trigger values, YVerticalDivison and
    /// OffsetToCurveBuffer. The other offsets keep what the constructor or the WfmType setter gives
    /// them.
    /// </summary>
    public class TekWfmFileDescriptor
    {

        private Int32 m_NumberOfBytesPerSample;
        private Int32 m_LengthTillEOF;
        private bool m_IsFastFrameCapture = false;  //If the waveform is a FastFrame Capture then this value will be true.
        private Int32 m_CurveBufferStartLocation = 0;
        private double m_TriggerPosition = 0;
        private double m_TriggerDelay = 0;
        private double m_VerticalGain = 1;
        private double m_YVerticalDivison = 1;
        private int m_WfmType = 1;
        private double m_SampleInterval = 1;
        private double m_YOffset = 0;
        private double m_YMult = 1;
        private long m_RecordLength = 0;
        private bool m_IsFastAcqWfm = false;
        /// <summary>
        /// Default offsets; the constructor assigns the same values again, and the WfmType setter
        /// restores them before applying its type-specific changes.
        /// </summary>
        private int m_OffsetToEOFLocation = 11;
        private int m_OffsetToBytePerPoint = 15;
        private int m_OffsetToCurveBuffer = 16;
        private int m_OffsetToVerticalGain = 166;
        private int m_OffsetToVertOffset = 174;
        private int m_OffsetToTriggerPosition = 306;
        private int m_OffsetToTriggerDelay = 314;
        private int m_OffsetToSampleInterval = 478;
        private int m_OffsetToRecordLength = 494;
        private int m_DataStartOffset = 804;
        /// <summary>
        /// Has no initializer and is not set by the constructor, so it reads 0.0 until assigned.
        /// </summary>
        private double m_OffsetToTotalVerticalDivision;
        private int m_FastAcqNumberOfFrames;
        private int m_OffsetToFFDetails = 78;
        private int m_OffsetToNumberOFAcqFastFrames = 150;
        private Int32 m_OffsetToFastFrameTriggerTimeStamp;
        /// <summary>
        /// Sample width in bytes. ReadWaveform decodes 2 and 4 separately and treats any other
        /// value of 1 or more as single signed bytes.
        /// </summary>
        public Int32 NumberOfBytesPerSample
        {
            get
            {
                return m_NumberOfBytesPerSample;
            }
            set
            {
                m_NumberOfBytesPerSample = value;
            }
        }
        public Int32 LengthTillEOF
        {
            get
            {
                return m_LengthTillEOF;
            }
            set
            {
                m_LengthTillEOF = value;
            }
        }
        /// <summary>
        /// Private, so only this class can change it, and m_IsFastFrameCapture stays false unless a
        /// member here sets it.
        /// </summary>
        private bool IsFastFrameCapture
        {
            get
            {
                return m_IsFastFrameCapture;
            }
            set
            {
                m_IsFastFrameCapture = value;
            }
        }
        public Int32 CurveBufferStartLocation
        {
            get
            {
                return m_CurveBufferStartLocation;
            }
            set
            {
                m_CurveBufferStartLocation = value;
            }
        }
        /// <summary>
        /// Taken from the XZE field and copied to the base TriggerPosition in the constructor.
        /// </summary>
        public double TriggerPosition
        {
            get
            {
                return m_TriggerPosition;
            }
            set
            {
                m_TriggerPosition = value;
            }
        }
        public double TriggerDelay
        {
            get
            {
                return m_TriggerDelay;
            }
            set
            {
                m_TriggerDelay = value;
            }
        }

        public double YVerticalDivison
        {
            get
            {
                return m_YVerticalDivison;
            }
            set
            {
                m_YVerticalDivison = value;
            }
        }

        public double VerticalGain
        {
            get
            {
                return m_VerticalGain;
            }
            set
            {
                m_VerticalGain = value;
            }
        }
        /// <summary>
        /// Sets the same defaults as the field initializers. m_OffsetToNumberOFAcqFastFrames is
        /// assigned 72 and then 150, so it ends at 150. YVerticalDivison starts at 1 here, and the
        /// ISF parser overwrites it with 0.
        /// </summary>
        public TekWfmFileDescriptor()
        {
            this.m_WfmType = 1;
            this.m_SampleInterval = 1.0;
            this.m_YMult = 1.0;
            this.m_VerticalGain = 1.0;
            this.m_YOffset = 0;
            this.m_LengthTillEOF = 0;
            this.m_NumberOfBytesPerSample = 1;
            this.m_RecordLength = 0;
            this.m_LengthTillEOF = 0;
            this.m_IsFastFrameCapture = false;
            this.m_CurveBufferStartLocation = 0;
            this.m_TriggerPosition = 0;
            this.m_OffsetToEOFLocation = 11;
            this.m_OffsetToBytePerPoint = 15;
            this.m_OffsetToCurveBuffer = 16;
            this.m_OffsetToVerticalGain = 166;
            this.m_OffsetToVertOffset = 174;
            this.m_OffsetToTriggerPosition = 306;
            this.m_OffsetToTriggerDelay = 314;
            this.m_OffsetToSampleInterval = 478;
            this.m_OffsetToRecordLength = 494;
            this.m_DataStartOffset = 804;
            this.m_OffsetToNumberOFAcqFastFrames = 72;
            this.m_OffsetToFFDetails = 78;
            this.m_OffsetToNumberOFAcqFastFrames = 150;
            this.m_OffsetToFastFrameTriggerTimeStamp = 820;
            this.m_YVerticalDivison = 1.0;


        }
        /// <summary>
        /// Setting the type resets YMult to 1, YOffset to 0 and SampleInterval to 1 and restores
        /// every default offset, so it must be set before those values are filled or they are lost.
        /// Type 2 moves the gain, vertical offset, trigger, delay, interval, record-length,
        /// data-start and timestamp offsets up by 2 (166 to 168, 804 to 806). Type 3 shifts them
        /// further and puts both DataStartOffset and the timestamp offset at 838. Any other type
        /// keeps the defaults and sets YVerticalDivison to 256.
        /// </summary>
        public int WfmType
        {
            get
            {
                return m_WfmType;
            }
            set
            {
                m_WfmType = value;

                this.m_YMult = 1.0;
                this.m_YOffset = 0;
                this.m_YVerticalDivison = 256;
                this.m_SampleInterval = 1.0;
                this.m_OffsetToEOFLocation = 11;
                this.m_OffsetToBytePerPoint = 15;
                this.m_OffsetToCurveBuffer = 16;
                this.m_OffsetToVerticalGain = 166;
                this.m_OffsetToVertOffset = 174;
                this.m_OffsetToTriggerPosition = 306;
                this.m_OffsetToTriggerDelay = 314;
                this.m_OffsetToSampleInterval = 478;
                this.m_OffsetToRecordLength = 494;
                this.m_DataStartOffset = 804;
                this.m_OffsetToNumberOFAcqFastFrames = 72;
                this.m_OffsetToFFDetails = 78;
                // As in the constructor, the 72 above is replaced by 150 straight away.
                this.m_OffsetToNumberOFAcqFastFrames = 150;
                this.m_OffsetToFastFrameTriggerTimeStamp = 820;

                if (m_WfmType == 2)
                {

                    this.m_YVerticalDivison = 1;
                    this.m_OffsetToVerticalGain = 168;
                    this.m_OffsetToVertOffset = 176;
                    this.m_OffsetToTriggerPosition = 308;
                    this.m_OffsetToTriggerDelay = 316;
                    this.m_OffsetToSampleInterval = 480;
                    this.m_OffsetToRecordLength = 496;
                    this.m_DataStartOffset = 806;
                    this.m_OffsetToFastFrameTriggerTimeStamp = 822;
                }
                else if (m_WfmType == 3)
                {
                    this.m_YVerticalDivison = 1;
                    this.m_OffsetToVerticalGain = 168;
                    this.m_OffsetToVertOffset = 176;
                    this.m_OffsetToTriggerPosition = 312;
                    this.m_OffsetToTriggerDelay = 320;
                    this.m_OffsetToSampleInterval = 488;
                    this.m_OffsetToRecordLength = 504;
                    this.m_DataStartOffset = 838;
                    this.m_OffsetToFastFrameTriggerTimeStamp = 838;
                }

            }
        }

        /// <summary>
        /// Parsed from the XIN field and passed to the base class as SampleRate unchanged.
        /// </summary>
        public double SampleInterval
        {
            get
            {
                return m_SampleInterval;
            }
            set
            {
                m_SampleInterval = value;
            }
        }
        /// <summary>
        /// Added after the YMult product, so it is in scaled units rather than raw counts: raw -200
        /// with YMult 0.01 and YOffset 1 gives -1.
        /// </summary>
        public double YOffset
        {
            get
            {
                return m_YOffset;
            }
            set
            {
                m_YOffset = value;
            }
        }
        /// <summary>
        /// Multiplier applied to every raw sample before YOffset is added; the parser's default is
        /// 1.
        /// </summary>
        public double YMult
        {
            get
            {
                return m_YMult;
            }
            set
            {
                m_YMult = value;
            }
        }
        /// <summary>
        /// Counted in samples, not bytes; ReadWaveform compares sample indices against it and
        /// copies it to the base RecordLength.
        /// </summary>
        public Int64 RecordLength
        {
            get
            {
                return m_RecordLength;
            }
            set
            {
                m_RecordLength = value;
            }
        }
        public bool IsFastAcqWfm
        {
            get
            {
                return m_IsFastAcqWfm;
            }
            set
            {
                m_IsFastAcqWfm = value;
            }
        }

        public int OffsetToEofLocation
        {
            get
            {
                return m_OffsetToEOFLocation;
            }
            set
            {
                m_OffsetToEOFLocation = value;
            }
        }
        public int OffsetToBytePerPoint
        {
            get
            {
                return m_OffsetToBytePerPoint;
            }
            set
            {
                m_OffsetToBytePerPoint = value;
            }
        }
        /// <summary>
        /// Starts at 16, but ReadWaveformHeader overwrites it with the stream position after the
        /// block prefix, and ReadWaveform seeks from that value.
        /// </summary>
        public int OffsetToCurveBuffer
        {
            get
            {
                return m_OffsetToCurveBuffer;
            }
            set
            {
                m_OffsetToCurveBuffer = value;
            }
        }

        public int OffsetToVerticalGain
        {
            get
            {
                return m_OffsetToVerticalGain;
            }
            set
            {
                m_OffsetToVerticalGain = value;
            }
        }

        public int OffsetToVertOffset
        {
            get
            {
                return m_OffsetToVertOffset;
            }
            set
            {
                m_OffsetToVertOffset = value;
            }
        }

        public int OffsetTriggerPosition
        {
            get
            {
                return m_OffsetToTriggerPosition;
            }
            set
            {
                m_OffsetToTriggerPosition = value;
            }
        }
        public int OffsetToTriggerDelay
        {
            get
            {
                return m_OffsetToTriggerDelay;
            }
            set
            {
                m_OffsetToTriggerDelay = value;
            }
        }
        public int OffsetToSampleInterval
        {
            get
            {
                return m_OffsetToSampleInterval;
            }
            set
            {
                m_OffsetToSampleInterval = value;
            }
        }
        public int OffsetToRecordLength
        {
            get
            {
                return m_OffsetToRecordLength;
            }
            set
            {
                m_OffsetToRecordLength = value;
            }
        }
        /// <summary>
        /// Separate from OffsetToCurveBuffer: the ISF reader seeks with OffsetToCurveBuffer and
        /// leaves this one at the value the constructor or WfmType gives it.
        /// </summary>
        public int DataStartOffset
        {
            get
            {
                return m_DataStartOffset;
            }
            set
            {
                m_DataStartOffset = value;
            }
        }

        public double OffsetToTotalVerticalDivision
        {
            get
            {
                return m_OffsetToTotalVerticalDivision;
            }
            set
            {
                m_OffsetToTotalVerticalDivision = value;
            }
        }

        public int FastAcqNumberOfFrames
        {
            get
            {
                return m_FastAcqNumberOfFrames;
            }
            set
            {
                m_FastAcqNumberOfFrames = value;
            }
        }
        public int OffsetToFFDetails
        {
            get
            {
                return m_OffsetToFFDetails;
            }
            set
            {
                m_OffsetToFFDetails = value;
            }
        }
        public int OffsetToNumberOFAcqFastFrames
        {
            get
            {
                return m_OffsetToNumberOFAcqFastFrames;
            }
            set
            {
                m_OffsetToNumberOFAcqFastFrames = value;
            }
        }
        public Int32 OffsetToFastFrameTriggerTimeStamp
        {
            get
            {
                return m_OffsetToFastFrameTriggerTimeStamp;
            }
            set
            {
                m_OffsetToFastFrameTriggerTimeStamp = value;
            }

        }

    }
}
