/*
 * Reads Tektronix WFM waveform files into the framework's signal buffers. The constructor checks
 * the file, parses the header once into a TekWfmFileDescriptor and closes the file again. Each
 * later ReadWaveform call reopens the file, decodes one chunk of raw samples into DataChunkBuffer
 * as scaled values, and closes it. After decoding, the chunk's extremes are merged into MinValue
 * and MaxValue. For records longer than the chunk buffer, the chunk is also condensed into max/min
 * pairs appended to DisplayBuffer. The m_Plot fields carry that display state between calls, so
 * chunks that end before the last one plotted add nothing to it.
 */
using System;
using System.IO;

using AppFrameWork;

namespace AppFramworkComponents {

  /// <summary>
  /// Header values live in m_FileDescriptor. m_FileReader and m_RawFileStream are open only between
  /// OpenFileForReading and CloseFile.
  /// </summary>
  public class TekWfmFormat : BaseSignal, ISignal {
    private TekWfmFileDescriptor m_FileDescriptor;
    private BinaryReader m_FileReader;
    private FileStream m_RawFileStream;
    private string m_FileName;
    /// <summary>
    /// Number of samples folded into one max/min pair of DisplayBuffer, stored truncated to a whole
    /// number.
    /// </summary>
    private double m_PlotChunkLength;                               // Only used for display purpose
    /// <summary>
    /// Next write position in DisplayBuffer; it advances by two for each bin.
    /// </summary>
    private long m_PlotChunkIndex;
    /// <summary>
    /// Samples at the end of the previous chunk that did not fill a whole bin; the next chunk's
    /// first bin is shortened to make up the rest.
    /// </summary>
    private long m_PlotChunkOffset;                                 // Broken Chunk Data offset

    /// <summary>
    /// Sample range of the last chunk folded into DisplayBuffer. Samples of a new chunk that lie
    /// before m_PlotPrevEnd are skipped.
    /// </summary>
    private long m_PlotPrevStart = 0;
    private long m_PlotPrevEnd = 0;

    /// <summary>
    /// Set from the header's byte-order mark; it decides how multi-byte header fields and samples
    /// are assembled.
    /// </summary>
    private Boolean m_LittleEndian = true;
    public Boolean CalledFromBRIVATRAFormat = false;
    //------------------------------------------------------------------------------------
    public TekWfmFormat(string fileName, bool isCalledFromBRIVATRAFmt = false) {
      CalledFromBRIVATRAFormat = isCalledFromBRIVATRAFmt;

      // With all three flags set, min/max, high/low and the display buffer are updated on every
      // chunk read, not just the first.
      base.UpdateHighLow = true;
      base.UpdateMinMax = true;
      base.CreateDisplayBuffer = true;


      // Check if file exists
      if (!File.Exists(fileName)) {
        // The status message and five-second pause are shown only for direct use; when created
        // from the BRIVATRA format the caller gets just the exception.
        if (!CalledFromBRIVATRAFormat) {
          FWAppObj.FWHost.StatusMessage = fileName + "is not a valid WFM Format";
          System.Threading.Thread.Sleep(5000);
        }
        throw new FileNotFoundException("File Not Found", fileName);
      }

      m_FileName = fileName;

      // Read the Header
      if (!ReadFileHeader()) {
        if (!CalledFromBRIVATRAFormat) {
          FWAppObj.FWHost.StatusMessage = fileName + "is not a valid WFM Format";
          System.Threading.Thread.Sleep(5000);
        }

        throw new InvalidDataException(fileName + "is not a valid Tektronix WFM Format");
      }

      // SampleRate receives the header's sample interval unchanged.
      base.SampleRate = m_FileDescriptor.SampleInterval;
      base.TriggerPosition = m_FileDescriptor.TriggerPosition;

      // No handle stays open after construction; ReadWaveform reopens the file for each chunk.
      CloseFile();
    }
    //----------------------------------------------------------------------------------
    private bool OpenFileForReading() {
      bool isOk = true;

      try {
        // FileShare.ReadWrite lets other processes keep the file open for writing while it is
        // read. Any open failure is returned as false rather than thrown.
        m_RawFileStream = new FileStream(m_FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        m_FileReader = new BinaryReader(m_RawFileStream);
      }
      catch (Exception) {
        isOk = false;
      }
      return isOk;
    }
    //----------------------------------------------------------------------------------
    private bool CloseFile() {
      // The reader and stream are closed but not cleared, so a later call finds them non-null and
      // closes them again.
      if (m_FileReader != null) {
        m_FileReader.Close();
        m_RawFileStream.Close();
      }
      return true;
    }
    //----------------------------------------------------------------------------------
    private bool ReadFileHeader() {
      bool isOk = true;

      // Open the Waveform file
      if (!OpenFileForReading())
        isOk = false;

      // read the waveform header
      if (isOk)
        isOk = ReadWaveformHeader();

      CloseFile();

      return isOk;
    }
    //----------------------------------------------------------------------------------
    private bool ReadWaveformHeader() {
      bool isOk = true;
      // Read may return fewer bytes on a short file; any unread bytes of the buffer stay zero.
      byte[] wvFileHeader = new byte[1000];

      // Read the WFM file header (823 bytes)
      m_FileReader.Read(wvFileHeader, 0, 823);

      // Set the Byte order ... by default it is Little Endian, 2 bytes for byte order
      m_FileDescriptor = new TekWfmFileDescriptor();

      // The first two bytes are combined high byte first. 0xF0F0 marks big-endian data; any other
      // value keeps little-endian.
      System.UInt16 wfmByteOrderValue = (System.UInt16)((wvFileHeader[0] << 8) + wvFileHeader[1]);
      if (wfmByteOrderValue == 0xF0F0)                         // This is 61680 in Decimal
        m_LittleEndian = false;
      else
        m_LittleEndian = true;

      // Version tags :WFM#001, :WFM#002, :WFM#003
      string versionInfo = AppFrameWork.Helpers.GetStringFromByteArray(wvFileHeader, 2, 8);

      // Any tag other than these three rejects the file.
      if (versionInfo.Contains(":WFM#001")) {
        m_FileDescriptor.WfmType = 1;
      }
      else if (versionInfo.Contains(":WFM#002")) {
        m_FileDescriptor.WfmType = 2;
      }
      else if (versionInfo.Contains(":WFM#003")) {
        m_FileDescriptor.WfmType = 3;
      }
      else
        isOk = false;


      if (isOk) {
        // Field positions come from the descriptor's offset properties and are decoded in the
        // detected byte order.
        int fileSize = AppFrameWork.Helpers.GetInt32FromByteArray(wvFileHeader, m_FileDescriptor.OffsetToEofLocation, m_LittleEndian);
        m_FileDescriptor.LengthTillEOF = fileSize;

        int ffNoOfFrames = AppFrameWork.Helpers.GetInt32FromByteArray(wvFileHeader, m_FileDescriptor.OffsetToFFDetails, m_LittleEndian);
        // A zero frame count marks an ordinary acquisition; otherwise the fast-frame count is read
        // from its own field.
        if (ffNoOfFrames == 0) {
          m_FileDescriptor.IsFastAcqWfm = false;
          m_FileDescriptor.FastAcqNumberOfFrames = 0;
        }
        else {
          m_FileDescriptor.IsFastAcqWfm = true;
          m_FileDescriptor.FastAcqNumberOfFrames = AppFrameWork.Helpers.GetInt32FromByteArray(wvFileHeader, m_FileDescriptor.OffsetToNumberOFAcqFastFrames, m_LittleEndian);
        }


        // Read the Waveform specifications
        m_FileDescriptor.NumberOfBytesPerSample = wvFileHeader[m_FileDescriptor.OffsetToBytePerPoint];
        m_FileDescriptor.CurveBufferStartLocation = AppFrameWork.Helpers.GetInt32FromByteArray(wvFileHeader, m_FileDescriptor.OffsetToCurveBuffer, m_LittleEndian);
        // A header with no sample width, or with a curve buffer start outside the file, is
        // rejected before any values are derived from it.
        if (m_FileDescriptor.NumberOfBytesPerSample == 0 ||
            m_FileDescriptor.CurveBufferStartLocation < 0 ||
            m_FileDescriptor.CurveBufferStartLocation > m_FileReader.BaseStream.Length) {
          return false;
        }
        m_FileDescriptor.SampleInterval = AppFrameWork.Helpers.GetDoubleFromByte(wvFileHeader, m_FileDescriptor.OffsetToSampleInterval, m_LittleEndian);
        m_FileDescriptor.TriggerPosition = AppFrameWork.Helpers.GetDoubleFromByte(wvFileHeader, m_FileDescriptor.OffsetTriggerPosition, m_LittleEndian);
        m_FileDescriptor.TriggerDelay = AppFrameWork.Helpers.GetDoubleFromByte(wvFileHeader, m_FileDescriptor.OffsetToTriggerDelay, m_LittleEndian);
        m_FileDescriptor.VerticalGain = AppFrameWork.Helpers.GetDoubleFromByte(wvFileHeader, m_FileDescriptor.OffsetToVerticalGain, m_LittleEndian);
        // The gain is scaled by YVerticalDivison and then used as the per-count multiplier YMult.
        m_FileDescriptor.VerticalGain = m_FileDescriptor.VerticalGain * m_FileDescriptor.YVerticalDivison;
        m_FileDescriptor.YMult = m_FileDescriptor.VerticalGain;
        m_FileDescriptor.YOffset = AppFrameWork.Helpers.GetDoubleFromByte(wvFileHeader, m_FileDescriptor.OffsetToVertOffset, m_LittleEndian);
        // For version 1 and 2 files the offset is divided by gain times division once more;
        // version 3 keeps the offset as read.
        if (m_FileDescriptor.WfmType != 3) {
          m_FileDescriptor.YOffset = m_FileDescriptor.YOffset / (m_FileDescriptor.VerticalGain * m_FileDescriptor.YVerticalDivison);
        }
        // Limit the record length to the waveform data actually present in the file
        m_FileDescriptor.RecordLength = AppFrameWork.Helpers.GetInt32FromByteArray(wvFileHeader, m_FileDescriptor.OffsetToRecordLength, m_LittleEndian);
        // Example: a 10,000-byte file whose curve starts at 838, with 2 bytes per sample, holds
        // (10,000 - 838) / 2 = 4,581 samples, so any larger header record length becomes 4,581.
        if (m_FileDescriptor.RecordLength * m_FileDescriptor.NumberOfBytesPerSample > m_FileReader.BaseStream.Length - m_FileDescriptor.CurveBufferStartLocation) {
          m_FileDescriptor.RecordLength = (m_FileReader.BaseStream.Length - m_FileDescriptor.CurveBufferStartLocation) / m_FileDescriptor.NumberOfBytesPerSample;
        }

        // CHUNK LENGTH
        ChunkStartIndex = 0;
        // The first chunk spans ChunkLength samples from zero and shrinks to the record length
        // when the record is shorter.
        ChunkEndIndex = ChunkStartIndex + ChunkLength;

        if (RecordLength < ChunkEndIndex) {
          ChunkEndIndex = RecordLength;
          ChunkLength = RecordLength;
        }

        isOk = true;
      }

      return isOk;
    }
    //----------------------------------------------------------------------------------
    public override bool ReadWaveform() {
      ChunkStartIndex = 0;
      // Starts over from sample zero with a full buffer.
      return ReadWaveform(ChunkStartIndex, DataChunkBuffer.Length);
    }
    //----------------------------------------------------------------------------------
    public override bool ReadWaveform(long signalIndex) {
      return ReadWaveform(signalIndex, DataChunkBuffer.Length);
    }
    //----------------------------------------------------------------------------------
    public override bool ReadNextChunk() {
      // Continues where the previous chunk ended; ChunkEndIndex is one past its last sample, since
      // ChunkLength is end minus start.
      return ReadWaveform(ChunkEndIndex, DataChunkBuffer.Length);
    }
    //----------------------------------------------------------------------------------
    public override bool ReadWaveform(long readStartIndex, long readLength) {
      try {
        // Open the Waveform file
        if (!OpenFileForReading())
          return false;

        // RecordLength is refreshed from the header's clamped value on every read.
        RecordLength = m_FileDescriptor.RecordLength;
        FWAppObj.FWHost.StatusMessage = "Reading " + Name + " waveform for processing..";

        // A start at or past the end returns false, which is what ends a loop of ReadNextChunk
        // calls.
        if (readStartIndex >= RecordLength) {
          CloseFile();
          return false;
        }

        //************************************************************************************
        // Read the wavefrom data
        ChunkStartIndex = readStartIndex;

        // Move to the start of waveform data
        long readOffset = m_FileDescriptor.DataStartOffset + m_FileDescriptor.NumberOfBytesPerSample * ChunkStartIndex;
        // Samples are decoded straight into DataChunkBuffer, overwriting the previous chunk.
        var dataArray = DataChunkBuffer;

        m_FileReader.BaseStream.Seek(readOffset, SeekOrigin.Begin);

        // Example with a 1,000-sample buffer and a 2,500-sample record. Start 2,000 gives an end
        // of 2,999, which is limited to 2,500, so the chunk holds 500 samples. Start 1,000 gives
        // 1,999, within the record, so the end becomes start plus buffer length, 2,000.
        if (readLength >= dataArray.Length) {
          ChunkEndIndex = ChunkStartIndex + dataArray.Length - 1;
        }
        else {
          ChunkEndIndex = ChunkStartIndex + readLength;
        }
        if (RecordLength < ChunkEndIndex) {
          ChunkEndIndex = RecordLength;
        }
        else {
          ChunkEndIndex = ChunkStartIndex + dataArray.Length;
        }

        ChunkLength = ChunkEndIndex - ChunkStartIndex;
        long length = ChunkLength;

        // ReadBytes returns fewer bytes near the end of the file; the sample count is then cut to
        // the whole samples actually read.
        long totalBytesToRead = length * m_FileDescriptor.NumberOfBytesPerSample;

        // Read all necessary bytes !
        byte[] rawData = m_FileReader.ReadBytes((int)totalBytesToRead);
        if (rawData.Length < totalBytesToRead) {
          length = rawData.Length / m_FileDescriptor.NumberOfBytesPerSample;
        }

        double yMult = m_FileDescriptor.YMult;
        double yOffset = m_FileDescriptor.YOffset;
        double lNewVal = 0.0;
        int bufferIdx = 0;


        if (m_FileDescriptor.NumberOfBytesPerSample == 2) {
          for (long i = 0; i < length; i++) {
            // Samples are assembled in the detected byte order; values
            // of 32768 and above wrap to negative, e.g. 0xFFFE gives 65534 - 65536 = -2, then
            // scaled by YMult and shifted by YOffset.
            lNewVal = m_LittleEndian ? rawData[bufferIdx] + (rawData[bufferIdx + 1] << 8) : (rawData[bufferIdx] << 8) + rawData[bufferIdx + 1];
            if (lNewVal >= 32768) lNewVal = lNewVal - 65536;
            dataArray[i] = ((lNewVal) * yMult) + yOffset;
            bufferIdx += 2;
          }
        }
        else if (m_FileDescriptor.NumberOfBytesPerSample == 4) {
          for (int i = 0; i < length; i++) {
            // The four bytes are combined in the detected byte order and scaled the same way as
            // two-byte samples.
            lNewVal = m_LittleEndian ? rawData[bufferIdx] + (rawData[bufferIdx + 1] << 8) + (rawData[bufferIdx + 2] << 16) + (rawData[bufferIdx + 3] << 24) : (rawData[bufferIdx] << 24) + (rawData[bufferIdx + 1] << 16) + (rawData[bufferIdx + 2] << 8) + rawData[bufferIdx + 3];
            if (lNewVal >= 2147483648) lNewVal = lNewVal - 4294967295;
            dataArray[i] = (lNewVal * yMult) + yOffset;
            bufferIdx += 4;
          }
        }
        else {
          // Any other sample width is read as one signed byte per sample: 200 gives -(256 - 200) =
          // -56.
          for (long i = 0; i < length; i++) {
            lNewVal = rawData[i];
            if (lNewVal >= 128) lNewVal = 0 - (256 - lNewVal);
            dataArray[i] = (lNewVal * yMult) + yOffset;
          }
        }

        CloseFile();

        //*************************************************************************
        // CREATE PROCESSING BUFFER with the Min/Max/HighLow partial data to reconstruct the complete waveform !
        bool isFirstChunk = false;
        // Reading from sample zero forces the min/max and high/low updates even when their flags
        // are off.
        if (ChunkStartIndex == 0)
          isFirstChunk = true;


        if (UpdateMinMax || isFirstChunk) {
          // Extremes are seeded from the first sample and then merged into MinValue and MaxValue.
          // A NaN property counts as unset and is replaced.
          double lpVoltMin = dataArray[0];
          double lpVoltMax = dataArray[0];

          for (long i = 0; i < length; i++) {
            if (lpVoltMin > dataArray[i]) {
              lpVoltMin = dataArray[i];
            }

            if (lpVoltMax < dataArray[i]) {
              lpVoltMax = dataArray[i];
            }
          }

          if (MinValue > lpVoltMin || double.IsNaN(MinValue)) {
            MinValue = lpVoltMin;
          }

          if (MaxValue < lpVoltMax || double.IsNaN(MaxValue)) {
            MaxValue = lpVoltMax;
          }
        }

        if (UpdateHighLow || isFirstChunk) {
          CalculateVHighVLow();
        }

        // Light weight array with min/max for display performance when the signal is bigger than the data chunk
        if (CreateDisplayBuffer) {
          // Display pairs are built only when the record does not fit in one chunk buffer. Each
          // bin writes a max and a min, so it covers RecordLength*2 / DisplayBuffer.Length
          // samples: 1,000,000 samples and 2,000 entries give 1,000 samples per bin.
          if (RecordLength > DataChunkBuffer.Length) {
            // Get new array space for display 
            m_PlotChunkLength =
                    (long)(((RecordLength * 2)) / (double)(DisplayBuffer.Length));           // No of data samples to pick on each chunk
            double remainLength = 0;
            long startIndex = 0;

            // When an earlier chunk overlaps this one, startIndex is where the new samples begin
            // and remainLength is how many are left. If nothing new remains, no pairs are written.
            if (ChunkStartIndex < m_PlotPrevEnd) {
              remainLength = length - (m_PlotPrevEnd - ChunkStartIndex);
              startIndex = m_PlotPrevEnd - ChunkStartIndex;

              if (remainLength < 0)
                remainLength = 0;
            }
            else {
              remainLength = length;
            }

            if (remainLength > 0) {                                            // Chunk size is bigger then the Previous display size..else not required

              long maxRemainingDataSampleCount = 0;
              // Example with 1,000 samples per bin and 4,096-sample chunks. The first chunk gives
              // 4 bins and leaves 96 over. The next chunk first fills 1,000 - 96 = 904 samples,
              // then (4,096 - 904) / 1,000 gives 3 full bins, leaving 192.
              if (m_PlotChunkOffset != 0) {
                maxRemainingDataSampleCount = (long)(remainLength -
                                            (m_PlotChunkLength - m_PlotChunkOffset));
              }
              else {
                maxRemainingDataSampleCount = (long)remainLength;
              }

              // Take min max and update display array !
              long partialChunkSampleCount = (long)m_PlotChunkLength - m_PlotChunkOffset;
              long maxChunkCount = (long)(maxRemainingDataSampleCount
                                                / m_PlotChunkLength);                 // How many new minmax chunk requred   
              long maxChunkRemain = (long)(maxRemainingDataSampleCount
                                               % m_PlotChunkLength);


              // COMPUTE STARTING PARTIAL CHUNK
              double lVoltMax = DataChunkBuffer[0];              // For minmax
              double lVoltMin = DataChunkBuffer[0];              // For minmax


              long startIdx = startIndex;

              // When samples were left over, the first pair here comes from the
              // partialChunkSampleCount samples that bring that bin up to full width.
              if (m_PlotChunkOffset != 0) {
                for (long i = 0; i < partialChunkSampleCount; i++) {
                  if (DataChunkBuffer[startIdx] > lVoltMax)
                    lVoltMax = DataChunkBuffer[startIdx];
                  if (DataChunkBuffer[startIdx] < lVoltMin)
                    lVoltMin = DataChunkBuffer[startIdx];

                  startIdx++;
                }

                // Add it MIN MAX and reset
                if (m_PlotChunkIndex < DisplayBuffer.Length) {
                  DisplayBuffer[m_PlotChunkIndex++] = lVoltMax;
                  DisplayBuffer[m_PlotChunkIndex++] = lVoltMin;
                }
              }

              // Each full bin is seeded from its own first sample. The loop stops at the end of
              // the chunk buffer or when DisplayBuffer is full.
              for (long i = 0; i < maxChunkCount; i++) {
                if (startIdx < DataChunkBuffer.Length) {
                  lVoltMax = DataChunkBuffer[startIdx];              // For minmax
                  lVoltMin = DataChunkBuffer[startIdx];              // For minmax
                }

                // MinMax
                for (int j = 0; j < m_PlotChunkLength; j++) {
                  if (startIdx >= DataChunkBuffer.Length)
                    break;

                  if (DataChunkBuffer[startIdx] > lVoltMax)
                    lVoltMax = DataChunkBuffer[startIdx];
                  else if (DataChunkBuffer[startIdx] < lVoltMin)
                    lVoltMin = DataChunkBuffer[startIdx];

                  startIdx++;
                }
                // Add it MIN MAX and reset
                if (m_PlotChunkIndex >= DisplayBuffer.Length)
                  break;

                DisplayBuffer[m_PlotChunkIndex++] = lVoltMax;
                DisplayBuffer[m_PlotChunkIndex++] = lVoltMin;
              }

              // The remainder becomes the next chunk's offset, and this chunk's range marks where
              // the next chunk may start adding pairs.
              m_PlotChunkOffset = maxChunkRemain;
              m_PlotPrevStart = ChunkStartIndex;
              m_PlotPrevEnd = ChunkEndIndex;
            }
          }
        }
      }
      catch (Exception e) {
        // The file is closed before the exception is passed on to the caller.
        CloseFile();
        throw e;
      }

      return true;
    }
    //----------------------------------------------------------------------------------
  }

  //--------------------------------------------------------------------------------------------
}
