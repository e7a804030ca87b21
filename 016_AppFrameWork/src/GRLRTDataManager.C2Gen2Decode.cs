/*
 * Turns raw LSADC DMA reads into time-stamped RTDataChunk records and reads one channel's samples
 * back out of them by time. It also maps channel IDs between the C2Gen2_LSADC_Channel and
 * LSADC_Channel enums by name. DecodeLSADCRawDataForC2Gen2 takes the payload of each read, joins
 * it with bytes left over in Gen2RawDataBuffer, and calls DecodeChunks once per loop pass.
 * DecodeChunks finds a marker of four 0xFF bytes, reads a 7-byte timestamp and a channel byte
 * through the small reader methods, and appends the samples to CurrentADCChunk, which moves into
 * AdcDataStore when a channel repeats. A block that is not yet complete is carried to the next
 * call, so reads must be decoded in arrival order; GetSamples then walks AdcDataStore by chunk
 * timestamp.
 */
using AppFrameWork.RealTimeDataModule;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace AppFrameWork
{
    public partial class GRLRTDataManager
    {
        /// <summary>
        /// Returns one channel's decoded samples from the stored chunks that cover the window, and
        /// reports through the out values the times the returned samples actually span. Example:
        /// chunks at ticks 100, 200, 300 and 400 all hold the channel, with start 250 and interval
        /// 100 ticks. This gives the chunks at 200 and 300, an actual start at tick 200 and an
        /// actual stop at tick 400.
        /// </summary>
        public List<double> GetSamples(int channelNumber, double startTime, double timeIntervalInSeconds, out double dActualStartTimeInSec, out double dActualStopTimeInSec)
        {
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "Start GetSamples()", DebLogIdentifier.NONE);
            List<double> samples = new List<double>();
            long clockTick = GetTicksForTime(startTime);
            long endTick = GetTicksForTime(timeIntervalInSeconds);

            // These requested times are returned unchanged when the data check fails, and the
            // start also stays as given when no chunk matches.
            dActualStartTimeInSec = startTime;
            dActualStopTimeInSec = startTime + timeIntervalInSeconds;

            // A start that maps to tick zero is replaced by the first chunk's timestamp, so the
            // window begins at the oldest stored data.
            if (clockTick == 0)
            {
                if (AdcDataStore.Count > 0)
                {
                    clockTick = AdcDataStore.First().TimeStamp;
                }
            }
            // A zero interval is widened to reach the last stored chunk, which makes
            // requiredEndTick equal to that chunk's timestamp, so no later chunk can trigger the
            // break.
            if (endTick == 0)
            {
                if (AdcDataStore.Count > 0)
                {
                    endTick = AdcDataStore.Last().TimeStamp - clockTick;
                }
            }


            // When this check fails the empty list is returned.
            if (CheckIfADCDataRead(clockTick))
            {

                // Chunk timestamps, not individual sample times, are compared against this end
                // tick.
                long requiredEndTick = clockTick + endTick;

                // Each pass treats the span from the previous chunk's timestamp to the current one
                // as the range tested against the start tick.
                long dataStoreChunkStartTime = AdcDataStore[0].TimeStamp;
                long dataStoreChunkEndTime = AdcDataStore[0].TimeStamp;

                bool areSamplesEncountered = false;
                int currentListIndex = 0;
                // Starts at 1 because each step needs the previous chunk, so a store with a single
                // chunk adds no samples.
                for (int i = 1; i < AdcDataStore.Count; i++)
                {
                    RTDataChunk currChunk = AdcDataStore[i];
                    dataStoreChunkEndTime = currChunk.TimeStamp;
                    if (currChunk.ChannelInfo.ContainsKey(channelNumber))
                    {
                        if (!areSamplesEncountered)
                        {
                            // The first matching chunk is the one whose gap contains the start
                            // tick. The chunk before it is also decoded when it holds this
                            // channel, so the result begins at or before the requested start time.
                            // Otherwise the result begins at the matching chunk.
                            if (
                                (clockTick >= dataStoreChunkStartTime) &&
                                !(clockTick > dataStoreChunkEndTime)
                                )
                            {
                                areSamplesEncountered = true;
                                RTDataChunk dataChunk = AdcDataStore[i - 1];
                                if (dataChunk.ChannelInfo.ContainsKey(channelNumber))
                                {
                                    dActualStartTimeInSec = GetTimeForTicks(dataChunk.TimeStamp);
                                    samples.AddRange(Decode12BitADCValue(channelNumber, dataChunk.ChannelInfo[channelNumber].Data));
                                }
                                else
                                {
                                    dActualStartTimeInSec = GetTimeForTicks(currChunk.TimeStamp);
                                }
                                samples.AddRange(Decode12BitADCValue(channelNumber, currChunk.ChannelInfo[channelNumber].Data));
                                currentListIndex = i;
                            }
                        }
                        else
                        {
                            // The index is updated only for chunks whose samples are added, so
                            // the stop time is measured from the last chunk returned.
                            if (requiredEndTick < dataStoreChunkEndTime)
                            {
                                // A chunk whose timestamp passes the end tick is left out, so
                                // later chunks are included only while their timestamp is at or
                                // below requiredEndTick.
                                break;
                            }
                            else
                            {
                                samples.AddRange(Decode12BitADCValue(channelNumber, currChunk.ChannelInfo[channelNumber].Data));
                                currentListIndex = i;
                            }
                        }
                    }

                    // Advanced for every chunk, including those without the channel, so the start
                    // test always uses the timestamps of chunks that are neighbours in the store.
                    dataStoreChunkStartTime = dataStoreChunkEndTime;
                }

                // The stop tick is the next stored chunk's timestamp. For the last chunk it is
                // extrapolated as its timestamp plus ticks per sample times its valid sample
                // count. When nothing matched, index 0 is used, so the stop time is still taken
                // from the first chunk.
                long stopTimeCalcsTickOfStorage = AdcDataStore[currentListIndex].TimeStamp + (AdcDataStore[currentListIndex].TicksPerSample * AdcDataStore[currentListIndex].ValidSampleCount);
                if (currentListIndex < AdcDataStore.Count - 1)
                {
                    stopTimeCalcsTickOfStorage = AdcDataStore[currentListIndex + 1].TimeStamp;
                }

                dActualStopTimeInSec = GetTimeForTicks(stopTimeCalcsTickOfStorage);

            }

            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "End GetSamples()"
                + "Actual start time :"
                + dActualStartTimeInSec.ToString()
                + " Actual end time :"
                + dActualStopTimeInSec.ToString(), DebLogIdentifier.NONE);
            return samples;
        }

        public double GetClockTimeForVOltageValue(int channelNumber, double startTime, double timeIntervalInSeconds, double thresholdValue)
        {
            // The edge is taken as in the four-argument GetClockTickForValue.
            return GetTimeForTicks(GetClockTickForValue(channelNumber, startTime, timeIntervalInSeconds, thresholdValue));
        }

        /// <summary>
        /// Converts the start and interval to ticks before the search and turns the found tick back
        /// into seconds, with the edge direction chosen by isRisingEdge.
        /// </summary>
        public double GetClockTimeForVOltageValue(int channelNumber, double startTime, double timeIntervalInSeconds, double thresholdValue, bool isRisingEdge)
        {
            long clockTick = GetTicksForTime(startTime);
            long endTick = GetTicksForTime(timeIntervalInSeconds);
            long returnTickValue = GetClockTickForValue(channelNumber, clockTick, endTick, thresholdValue, isRisingEdge);

            return GetTimeForTicks(returnTickValue);
        }

        /// <summary>
        /// Setting LSADC data and calibrated value
        /// </summary>
        public void SetPacketAndSignalData(List<RTDataChunk> lsadcData, Dictionary<LSADC_Channel, CalibrationData> calibdata)
        {
            // The store is replaced outright, even by null.
            AdcDataStore = lsadcData;
            // Calibration is replaced only by a non-empty dictionary; otherwise the previous
            // calibration stays in use.
            if (calibdata != null)
            {
                if (calibdata.Count > 0)
                {
                    m_CalibrationData = calibdata;
                }
            }
        }

        /// <summary>
        /// Drains every pending HSADC raw packet queued for the active controller, then starts a
        /// fresh HSADC chunk and an empty HSADC store. A null queue skips the drain.
        /// </summary>
        public void ResetHSADCData()
        {
            ConcurrentQueue<AdcRawData> rd = GetActiveController_AdcRawData(RTDataModel.RTSignalType.HSADC);
            AdcRawData discarded;
            while (rd != null && rd.TryDequeue(out discarded))
            {
            }
            HsadcData = new RTDataChunk(0, 4000, 0);
            HsadcDataStore = new List<RTDataChunk>();
        }

        /// <summary>
        /// Returns the index of the first run of at least four 0xFF bytes at or after startIndex,
        /// with iPatCnt set to 4, or -1 with iPatCnt 0. The run is reported only when a fifth byte
        /// follows it, so four 0xFF bytes ending the list are not found. Example: 12 FF FF FF FF 05
        /// returns 1 on reaching index 5.
        /// </summary>
        private int GetPatternIndex(List<byte> rawData, int startIndex, out int iPatCnt)
        {
            int iStartInd = -1;
            iPatCnt = 0;
            try
            {
                int iByteCnt = 0;
                int iValidPatternByte = 4;

                // Null or empty input gives -1, and so does an exception such as one from a
                // negative startIndex, because it is caught.
                if (!Null_Empty_Check_For_RawData(rawData))
                {
                    for (int iInd = startIndex; iInd < rawData.Count; iInd++)
                    {
                        if (rawData[iInd] == 0xFF)
                        {
                            if (iByteCnt == iValidPatternByte)
                            {
                                iStartInd = iInd - iByteCnt;
                                iPatCnt = iByteCnt;
                                break;
                            }
                            iByteCnt++;
                        }
                        else
                        {
                            // A non-0xFF byte after four 0xFF bytes also ends the search; after a
                            // shorter run it breaks the run and the count restarts.
                            if (iByteCnt == iValidPatternByte)
                            {
                                iStartInd = iInd - iByteCnt;
                                iPatCnt = iByteCnt;
                                break;
                            }
                            iByteCnt = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return iStartInd;
        }

        /// <summary>
        /// Copies noOfBytes bytes from startIndex and moves endIndex past them. On too little data
        /// it returns an empty list with endIndex unchanged, which DecodeChunks reports as an
        /// invalid timestamp. Null or empty input returns null.
        /// </summary>
        private List<byte> GetTimeStampBytes(List<byte> rawData, int startIndex, int noOfBytes, out int endIndex)
        {
            List<byte> samplebyteArr = null;
            endIndex = startIndex;
            try
            {
                if (!Null_Empty_Check_For_RawData(rawData))
                {
                    samplebyteArr = new List<byte>();
                    // At least two bytes must remain after the range. Example: 20 bytes,
                    // startIndex 4 and 7 bytes give 19 > 11, so bytes 4 to 10 are copied and
                    // endIndex becomes 11.
                    if (rawData.Count - 1 > startIndex + noOfBytes)
                    {
                        endIndex = startIndex + noOfBytes;
                        samplebyteArr = rawData.GetRange(startIndex, noOfBytes);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ErrorConstantEnum.CriticalError_SWSignalStream + ex, DebLogIdentifier.NONE);
            }
            return samplebyteArr;
        }

        /// <summary>
        /// Returns true when the list is null or empty, after logging which case occurred; callers
        /// go on only when it returns false.
        /// </summary>
        private bool Null_Empty_Check_For_RawData(List<byte> rawData)
        {
            bool bResult = false;
            try
            {
                if (rawData != null)
                {
                    if (rawData.Count == 0)
                    {
                        bResult = true;
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FPSignalStream + "rawData count is zero", DebLogIdentifier.NONE);
                    }
                }
                else
                {
                    bResult = true;
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_SWSignalStream + "rawData object is null", DebLogIdentifier.NONE);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ErrorConstantEnum.CriticalError_SWSignalStream + ex, DebLogIdentifier.NONE);
            }
            return bResult;
        }

        /// <summary>
        /// Reads noOfBytes bytes from startIndex and returns the last one as the channel ID, with
        /// endIndex moved just past them. It needs at least two bytes beyond the range; otherwise
        /// it returns -1 with endIndex unchanged.
        /// </summary>
        private int GetChannelID(List<byte> rawData, int startIndex, int noOfBytes, out int endIndex)
        {
            int iChID = -1;
            endIndex = startIndex;
            try
            {
                if (!Null_Empty_Check_For_RawData(rawData))
                {
                    if (rawData.Count - 1 > startIndex + noOfBytes)
                    {
                        for (int iInd = startIndex; iInd < startIndex + noOfBytes; iInd++)
                        {
                            iChID = rawData[iInd];
                            endIndex = iInd;
                        }
                        // endIndex held the last index read, so adding 1 points at the first byte
                        // after the channel ID.
                        endIndex = endIndex + 1;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ErrorConstantEnum.CriticalError_SWSignalStream + ex, DebLogIdentifier.NONE);
            }
            return iChID;
        }

        /// <summary>
        /// Returns the sample bytes from startIndex either up to a marker that appears early or for
        /// the full 256 bytes, and sets endIndex to where they stop. If fewer than two bytes follow
        /// that end, an empty list comes back with endIndex unchanged, so DecodeChunks keeps the
        /// block for the next DMA read.
        /// </summary>
        private List<byte> GetSamplesForChunk(List<byte> rawData, int startIndex, int iNSamplesInByte, AdcRawData adcRawData, out int endIndex)
        {
            List<byte> samplebyteArr = null;
            endIndex = startIndex;
            try
            {
                if (!Null_Empty_Check_For_RawData(rawData))
                {
                    samplebyteArr = new List<byte>();

                    int iValDataEndIndex = 0;
                    bool bIsValidDataFound = IsPatternFoundInBetweenSamples(rawData, startIndex, adcRawData, ref iValDataEndIndex);
                    if (!bIsValidDataFound)
                    {
                        iValDataEndIndex = startIndex + iNSamplesInByte;
                    }
                    // Example: startIndex 12 with no early marker ends at 268, so the list needs
                    // at least 270 bytes, which reaches into the next marker.
                    if (rawData.Count - 1 > iValDataEndIndex)
                    {
                        endIndex = iValDataEndIndex;
                        samplebyteArr = rawData.GetRange(startIndex, iValDataEndIndex - startIndex);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ErrorConstantEnum.CriticalError_SWSignalStream + ex, DebLogIdentifier.NONE);
            }
            return samplebyteArr;
        }

        /// <summary>
        /// Returns true only when four 0xFF bytes sit exactly at startIndex + 256 to + 259, that
        /// is, right after a full run of 256 sample bytes.
        /// </summary>
        private bool IsSampleCountIsValid(List<byte> rawData, int startIndex)
        {
            bool bIsSampleValueValid = false;
            try
            {
                int iSamplesLen = 256;
                int iValidPatternByte = 4;
                int iByteCnt = 0;
                int iCheckIndStart = startIndex + iSamplesLen;
                int iCheckIndEnd = iCheckIndStart + iValidPatternByte;
                // The window is cut at the list end. Example: startIndex 12 checks indices 268 to
                // 271, but a 270-byte list clamps the end to 270, sees only two of the four bytes
                // and gives false.
                if (rawData.Count - 1 > iCheckIndStart)
                {
                    if (rawData.Count - 1 < iCheckIndEnd)
                    {
                        iCheckIndEnd = rawData.Count;
                    }
                    for (int iInd = iCheckIndStart; iInd < iCheckIndEnd; iInd++)
                    {
                        if (rawData[iInd] == 0xFF)
                        {
                            iByteCnt++;
                            if (iByteCnt == iValidPatternByte)
                            {
                                bIsSampleValueValid = true;
                                break;
                            }
                        }
                        else
                        {
                            iByteCnt = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return bIsSampleValueValid;
        }

        /// <summary>
        /// Looks for a marker that cuts the sample bytes short, and returns false without touching
        /// validDataEndIndex when the full-length check passes. Otherwise it looks for exactly four
        /// 0xFF bytes followed by a non-0xFF byte. A match sets validDataEndIndex to the marker
        /// start and returns true.
        /// </summary>
        private bool IsPatternFoundInBetweenSamples(List<byte> rawData, int startIndex, AdcRawData adcRawData, ref int validDataEndIndex)
        {
            bool bIsPatternFoundInBetweenSamples = false;
            try
            {
                int iPatternInd = 0;
                int iByteCnt = 0;
                int iSamplesLen = 256;
                int iValidPatternByte = 4;
                int iCheckIndStart = 0;
                int iCheckIndEnd = 0;

                if (IsSampleCountIsValid(rawData, startIndex))
                {
                    iCheckIndStart = startIndex + iSamplesLen;
                    iCheckIndEnd = iCheckIndStart + iValidPatternByte;
                }
                else
                {
                    iCheckIndStart = startIndex;
                    // The scan covers two sample lengths plus a marker. Example: startIndex 12
                    // scans indices 12 to 527, clamped to the list length.
                    iCheckIndEnd = iCheckIndStart + iSamplesLen + iSamplesLen + iValidPatternByte;
                    if (rawData.Count - 1 > iCheckIndStart)
                    {
                        if (rawData.Count - 1 < iCheckIndEnd)
                        {
                            iCheckIndEnd = rawData.Count;
                        }
                        for (int iInd = iCheckIndStart; iInd < iCheckIndEnd; iInd++)
                        {
                            if (rawData[iInd] == 0xFF)
                            {
                                iByteCnt++;
                            }
                            else
                            {
                                // A run longer than four bytes has its count pushed past 4 before
                                // a non-0xFF byte arrives, so it is reset and not taken.
                                if (iByteCnt == iValidPatternByte)
                                {
                                    iPatternInd = iInd - iByteCnt;
                                    break;
                                }
                                iByteCnt = 0;
                            }
                        }

                        // The break leaves iByteCnt at 4, so both tests hold only for a run closed
                        // by a non-0xFF byte at an index above 0; a run that reaches the scan end
                        // is not taken.
                        if (iPatternInd > 0 && iByteCnt == iValidPatternByte)
                        {
                            // Each buffer is dumped at most once per DecodeLSADCRawDataForC2Gen2
                            // call, because that method clears both flags on entry; PrevBuffer
                            // holds the previous DMA read so the two can be compared.
                            if (!IsPrevBufferPrinted)
                            {
                                String date = FWAppObj.FWHost.GetCurrentDateAndTime();
                                var sBytePrevInString = FWAppObj.FWHost.ConvertBytesToString(PrevBuffer, 500);
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FPSignalStream + String.Format("{0}: DMA read {1}: PrevBuffer.", date, DMACntRead) + sBytePrevInString?.Result, DebLogIdentifier.NONE);
                                IsPrevBufferPrinted = true;
                            }
                            if (!IsPresBufferPrinted)
                            {
                                String date = FWAppObj.FWHost.GetCurrentDateAndTime();
                                var sBytePreInString = FWAppObj.FWHost.ConvertBytesToString(adcRawData.RawByteArray.ToList(), 500);
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FPSignalStream + String.Format("{0}: DMA read {1}: PresBuffer.", date, DMACntRead) + sBytePreInString?.Result, DebLogIdentifier.NONE);
                                IsPresBufferPrinted = true;
                            }

                            // Example: startIndex 12 with a marker at 212 ends the samples at 212,
                            // giving 200 bytes, or 100 samples.
                            validDataEndIndex = iPatternInd;
                            bIsPatternFoundInBetweenSamples = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ErrorConstantEnum.CriticalError_SWSignalStream + ex, DebLogIdentifier.NONE);
            }
            return bIsPatternFoundInBetweenSamples;
        }

        /// <summary>
        /// Decodes one DMA read: bytes 0 and 1 give the payload length low byte first, and the
        /// payload starts at byte 12. Example: ByteCount 1036 with bytes 00 04 gives a count of
        /// 1024. Since 1024 + 12 does not exceed 1036, bytes 12 to 1035 are decoded.
        /// </summary>
        public void DecodeLSADCRawDataForC2Gen2(AdcRawData chDataArr)
        {
            try
            {
                int iPatCnt = 0;
                List<byte> tempBuffer = new List<byte>();

                int dmaCnt = 0;

                int iReadIndex = 0;

                // 268 equals the 4 marker, 7 timestamp, 1 channel and 256 sample bytes that
                // DecodeChunks reads for one full block.
                int iBufferLen = 268;
                int ReadInd = 0;
                int iNofBytes = 12;

                // Cleared on every call so the buffer dumps in IsPatternFoundInBetweenSamples
                // appear at most once per DMA read.
                IsPrevBufferPrinted = false;
                IsPresBufferPrinted = false;

                if (chDataArr.ByteCount > iBufferLen)
                {
                    DMACntRead++;
                    dmaCnt = chDataArr.RawByteArray[0];
                    dmaCnt |= chDataArr.RawByteArray[1] << 8;

                    if (m_LogEnabled)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, string.Format("DMA Count:{0}", dmaCnt), DebLogIdentifier.NONE);
                    }
                    if (dmaCnt > 0)
                    {
                        // A count reaching past the end of the read cannot be taken as a range, so
                        // the whole read is logged and dropped.
                        if (dmaCnt + iNofBytes > chDataArr.ByteCount)
                        {
                            var sBytePreInString = FWAppObj.FWHost.ConvertBytesToString(chDataArr.RawByteArray.ToList(), -1);
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FWSignalStream + String.Format("DMA read {0}: Read {1} having insufficient data bytes.", DMACntRead, ReadInd) + sBytePreInString?.Result, DebLogIdentifier.NONE);
                            return;
                        }
                        tempBuffer = chDataArr.RawByteArray.ToList().GetRange(iNofBytes, dmaCnt);
                        // The marker is searched for in the new payload alone, before any leftover
                        // is joined. Without one, the payload is logged and discarded, and the
                        // leftover stays for the next read.
                        int iChunkStartIndex = GetPatternIndex(tempBuffer, iReadIndex, out iPatCnt);

                        if (iChunkStartIndex >= 0)
                        {
                            // Leftover bytes from the previous read are put in front of the
                            // payload, so the old tail and the new bytes form one stream. Later
                            // passes find the leftover buffer empty unless DecodeChunks has just
                            // refilled it and cleared this buffer.
                            while (tempBuffer.Count > iBufferLen)
                            {
                                if (Gen2RawDataBuffer.Count > 0)
                                {
                                    tempBuffer.InsertRange(0, Gen2RawDataBuffer);
                                    Gen2RawDataBuffer.Clear();
                                }
                                DecodeChunks(ref iReadIndex, tempBuffer, dmaCnt, ReadInd, chDataArr);

                                ReadInd++;
                            }

                            // The remainder is kept for the next read. When the payload was too
                            // short for the loop, it is appended after the earlier leftover, so
                            // byte order is kept either way.
                            if (tempBuffer.Count > 0)
                            {
                                Gen2RawDataBuffer.AddRange(tempBuffer);
                                tempBuffer.Clear();
                            }
                            // The raw read is kept for the diagnostic dump made during the next
                            // call.
                            PrevBuffer.Clear();
                            PrevBuffer.AddRange(chDataArr.RawByteArray);
                        }
                        else
                        {
                            var sBytePreInString = FWAppObj.FWHost.ConvertBytesToString(tempBuffer, -1);
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FPSignalStream + String.Format("DMA read {0}: Read {1} not contain proper LSADC data ", DMACntRead, ReadInd) + sBytePreInString?.Result, DebLogIdentifier.NONE);
                        }
                    }
                    else
                    {
                        // A zero count decodes nothing; with logging on, the failure is reported.
                        if (m_LogEnabled)
                        {
                            List<byte> headerTimeStampInByte = chDataArr.RawByteArray.ToList().GetRange(iNofBytes, iBufferLen);
                            int iHeaderTimeStampIndex = 0;
                            int iPatCount = 0;
                            int iPatternIndex = GetPatternIndex(headerTimeStampInByte, iHeaderTimeStampIndex, out iPatCount);
                            if (iPatternIndex > 0)
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FWSignalStream + String.Format("DMA read {0}: Read {1} DMA count is not valid.", DMACntRead, ReadInd), DebLogIdentifier.NONE);
                            }
                            else
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FWSignalStream + String.Format("DMA read {0}: Read {1} DMA count is not valid.", DMACntRead, ReadInd), DebLogIdentifier.NONE);
                            }
                        }
                    }
                }
                else
                {
                    // Reads of 268 bytes or fewer are dropped, and are logged only when logging is
                    // on.
                    if (m_LogEnabled)
                    {
                        var sBytePreInString = FWAppObj.FWHost.ConvertBytesToString(chDataArr.RawByteArray.ToList(), -1);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FWSignalStream + String.Format("DMA read {0}: Read {1} having insufficient data bytes.", DMACntRead, ReadInd) + sBytePreInString?.Result, DebLogIdentifier.NONE);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
        }


        /// <summary>
        /// Decodes one block from the front of tempBuffer and removes it. For a marker at p, the
        /// timestamp is at p+4 to p+10 and the channel at p+11. Samples start at p+12, and after a
        /// full 256-byte block the next marker is at p+268. startIndex is passed by reference and
        /// is 0 again after a decoded block.
        /// </summary>
        private void DecodeChunks(ref int startIndex, List<byte> tempBuffer, int iDmaCnt, int iChannelReadInd, AdcRawData adcRawData)
        {
            int iPatCnt;

            int iPatCharLen = 4;
            int iNofBytesForTimestamp = 7;
            int iNSamplesInByte = 256;

            // Get Timestamp for first read value
            startIndex = GetPatternIndex(tempBuffer, startIndex, out iPatCnt);
            // Bytes ahead of the marker are reported only after the first block of a call; they
            // are dropped together with the block when the consumed range is removed.
            if (iChannelReadInd != 0 && startIndex > 0)
            {
                List<byte> remainingTimeStampInString = tempBuffer.GetRange(0, startIndex);
                var sBytePreInString = FWAppObj.FWHost.ConvertBytesToString(remainingTimeStampInString, -1);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FPSignalStream + String.Format(" DMA read {0}: Read {1} having invalid bytes.", DMACntRead, iChannelReadInd) + sBytePreInString?.Result, DebLogIdentifier.NONE);
            }
            // It is needed for Gen2 because HS and LS samples channel pattern not received until
            // next samples start after reached end of samples. So temp buffer may conatin incompelte unused data.
            if (iPatCnt == iPatCharLen && startIndex >= 0)
            {
                // Example: a marker at 0 puts the timestamp at indices 4 to 10 and leaves
                // startIndex at 11.
                List<byte> timeStampInByte = GetTimeStampBytes(tempBuffer, startIndex + iPatCnt, iNofBytesForTimestamp, out startIndex);
                if (timeStampInByte != null && timeStampInByte.Count > 0)
                {
                    long clkTimeStamp = ConvertC2Gen2BytesToTimeStamp(timeStampInByte);
                    m_LastADCTimeStamp = clkTimeStamp;

                    // A chunk is opened on the first block, or when the current one has timestamp
                    // 0, using this block's time. Its ticks per sample are the per-100-samples
                    // value divided by 100.
                    if (CurrentADCChunk == null)
                    {
                        CurrentADCChunk = new RTDataChunk(clkTimeStamp, (int)(m_TicksPer100Samples / 100), iDmaCnt);
                    }
                    else if (CurrentADCChunk.TimeStamp == 0)
                    {
                        CurrentADCChunk = new RTDataChunk(clkTimeStamp, (int)(m_TicksPer100Samples / 100), iDmaCnt);
                    }

                    // The single channel byte sits right after the timestamp, and reading it
                    // leaves startIndex at the first sample byte.
                    int iChID = GetChannelID(tempBuffer, startIndex, 1, out startIndex);
                    // The collapsed number is the chunk key, so an external VBUS sense block and a
                    // VBUS voltage block of the same port share one slot. The uncollapsed number
                    // is passed only when the channel is added.
                    int iChannel = Convert_C2Gen2_LSADC_Channel_To_LSADC_Channel(iChID); //Collapse sense
                    int iChannelWithSense = Convert_C2Gen2_LSADC_Channel_To_LSADC_Channel(iChID, false);

                    // A repeated channel key closes the chunk: it goes to AdcDataStore and a new
                    // chunk starts at this block's timestamp, so a stored chunk holds at most one
                    // block per channel key.
                    if (CurrentADCChunk.ChannelInfo.ContainsKey(iChannel))
                    {
                        AdcDataStore.Add(CurrentADCChunk);
                        CurrentADCChunk = new RTDataChunk(clkTimeStamp, (int)(m_TicksPer100Samples / 100), iDmaCnt);
                    }

                    List<byte> sampleValueInByte = GetSamplesForChunk(tempBuffer, startIndex, iNSamplesInByte, adcRawData, out startIndex);
                    if (sampleValueInByte != null && sampleValueInByte.Count > 0)
                    {
                        // Samples are 16-bit values taken low byte first; bytes 0x34 0x12 give
                        // 0x1234, which is 4660. A trailing odd byte is taken alone as a sample.
                        for (int iVal = 0; iVal < sampleValueInByte.Count; iVal = iVal + 2)
                        {
                            // A block whose channel has no mapping (-1) is still consumed, but its
                            // samples are not stored.
                            if (iChannel != -1)
                            {
                                int iSampleValue = 0;
                                if (sampleValueInByte.Count > iVal + 1)
                                {
                                    iSampleValue = ((sampleValueInByte[iVal + 1] & 0xFF) << 8) | sampleValueInByte[iVal];
                                }
                                else
                                {
                                    iSampleValue = sampleValueInByte[iVal];
                                }
                                if (CurrentADCChunk.ChannelInfo.ContainsKey(iChannel))
                                {
                                    CurrentADCChunk.ChannelInfo[iChannel].AddPoint((ushort)iSampleValue);
                                }
                                else
                                {
                                    CurrentADCChunk.AddChannel(iChannel, (ushort)iSampleValue, SAMPLE_PER_MILLISECOND, iChannelWithSense);
                                }
                            }
                        }
                        // Everything up to the end of the samples is removed, including any
                        // skipped bytes before the marker, so the next marker sits at or near the
                        // front.
                        tempBuffer.RemoveRange(0, startIndex);
                        startIndex = 0;
                    }
                    else
                    {
                        // Too few bytes follow the samples, so the whole buffer, marker and
                        // timestamp included, moves to the leftover buffer to be decoded again
                        // with the next read. Clearing tempBuffer also ends the caller's loop.
                        if (tempBuffer.Count > 0)
                        {
                            Gen2RawDataBuffer.AddRange(tempBuffer);
                            tempBuffer.Clear();
                        }
                        else
                        {
                            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_SWSignalStream + String.Format("DMA read {0}: Read {1} remaining bytes is zero", DMACntRead, iChannelReadInd), DebLogIdentifier.NONE);
                        }

                    }
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FPSignalStream + String.Format(" DMA read {0}: Read {1} Timestamp is invalid", DMACntRead, iChannelReadInd), DebLogIdentifier.NONE);
                }
            }
            else
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, ErrorConstantEnum.CriticalError_FPSignalStream + String.Format("DMA read {0}: Read {1} pattern not found", DMACntRead, iChannelReadInd), DebLogIdentifier.NONE);
                // Without a marker the remaining bytes cannot be aligned to a block, so they are
                // dropped.
                tempBuffer.Clear();
            }
        }

        /// <summary>
        /// Assembles the first seven bytes, low byte first, into a 56-bit tick count; null or fewer
        /// than seven bytes give 0. Example: 01 02 00 00 00 00 00 gives 0x0201, which is 513.
        /// </summary>
        private long ConvertC2Gen2BytesToTimeStamp(List<byte> timeStampInByte)
        {
            long clkTimeStamp = 0;
            try
            {
                if (timeStampInByte != null)
                {
                    if (timeStampInByte.Count > 6)
                    {
                        clkTimeStamp = timeStampInByte[0];
                        clkTimeStamp |= (timeStampInByte[1] & 0xFFL) << 8;
                        clkTimeStamp |= (timeStampInByte[2] & 0xFFL) << 16;
                        clkTimeStamp |= (timeStampInByte[3] & 0xFFL) << 24;
                        clkTimeStamp |= (timeStampInByte[4] & 0xFFL) << 32;
                        clkTimeStamp |= (timeStampInByte[5] & 0xFFL) << 40;
                        clkTimeStamp |= (timeStampInByte[6] & 0xFFL) << 48;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ErrorConstantEnum.CriticalError_SWSignalStream + ex, DebLogIdentifier.NONE);
            }
            return clkTimeStamp;
        }

        /// <summary>
        /// Maps a C2Gen2 channel ID to an LSADC_Channel number by comparing the C2Gen2 enum name
        /// with each gen1 name the host supplies; the first equal name decides, and no match gives
        /// -1.
        /// </summary>
        public int Convert_C2Gen2_LSADC_Channel_To_LSADC_Channel(int c2Gen2LSADCChannelId, bool bCollapseSense = true)
        {
            int iChannelId = -1;
            try
            {

                var c2Gen2Chan = c2Gen2LSADCChannelId.IntToGen2ChannelEnumCached();
                var selectedChan = LSADC_Channel.NONE;
                string[] gen1ChannelNames = FWAppObj.FWHost.GetGen1ChannelEnumNames(typeof(LSADC_Channel).Name, selectedChan);
                foreach (string gen1ChanName in gen1ChannelNames)
                {
                    var c2Gen2ChanName = c2Gen2Chan.EnumToStringCached();
                    if (gen1ChanName.Equals(c2Gen2ChanName))
                    {
                        var gen1ChanEnum = gen1ChanName.StringToGen1ChannelEnumCached();
                        // With bCollapseSense, the external VBUS sense channels of port A and port
                        // B become their port's VBUS voltage channel, which DecodeChunks relies on
                        // for its chunk key.
                        if (bCollapseSense)
                        {
                            if (gen1ChanEnum == LSADC_Channel.PORTA_EXT_VBUS_SENSE_VOLTAGE)
                            {
                                gen1ChanEnum = LSADC_Channel.PORTA_VBUS_VOLTAGE;
                            }
                            else if (gen1ChanEnum == LSADC_Channel.PORTB_EXT_VBUS_SENSE_VOLTAGE)
                            {
                                gen1ChanEnum = LSADC_Channel.PortB_VBUS_VOLTAGE;
                            }
                        }
                        iChannelId = gen1ChanEnum.EnumToIntCached();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ErrorConstantEnum.CriticalError_SWSignalStream + ex, DebLogIdentifier.NONE);
            }
            return iChannelId;
        }

        /// <summary>
        /// Converts each configured channel to the C2Gen2_LSADC_Channel with the same declared
        /// name, keeping configuration order. Channels without a same-named member are skipped, and
        /// duplicates are kept. A null configuration gives an empty list.
        /// </summary>
        public List<C2Gen2_LSADC_Channel> Convert_LSADC_Channels_To_C2Gen2_LSADC_Channels(LSADC_Configuration adcConfiguration)
        {
            List<C2Gen2_LSADC_Channel> c2Gen2Channels = new List<C2Gen2_LSADC_Channel>();
            try
            {
                if (adcConfiguration != null)
                {
                    List<LSADC_Channel> gen1CollapseSenseLSADCChannelList = adcConfiguration.GetAllChannels();

                    var c2Gen2ChannelList = Enum.GetNames(typeof(C2Gen2_LSADC_Channel));
                    for (int i = 0; i < gen1CollapseSenseLSADCChannelList.Count; i++)
                    {
                        foreach (var c2Gen2Chan in c2Gen2ChannelList)
                        {
                            string selCh = gen1CollapseSenseLSADCChannelList[i].DeclaredName();
                            if (c2Gen2Chan.Equals(selCh))
                            {
                                C2Gen2_LSADC_Channel c2Gen2_Chan = (C2Gen2_LSADC_Channel)Enum.Parse(typeof(C2Gen2_LSADC_Channel), c2Gen2Chan);
                                c2Gen2Channels.Add(c2Gen2_Chan);
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return c2Gen2Channels;
        }


        /// <summary>
        /// Reverse name match: each input adds the LSADC_Channel with the same name, or nothing.
        /// Enum names are unique, so at most one value is added per input even though the loop has
        /// no break.
        /// </summary>
        public List<LSADC_Channel> Convert_C2Gen2_LSADC_Channels_To_LSADC_Channels(List<C2Gen2_LSADC_Channel> c2Gen2ConfiguredChannels)
        {
            List<LSADC_Channel> Gen1LSADCChannels = new List<LSADC_Channel>();
            try
            {
                if (c2Gen2ConfiguredChannels != null)
                {
                    for (int i = 0; i < c2Gen2ConfiguredChannels.Count; i++)
                    {
                        foreach (var LSADCChan in Enum.GetNames(typeof(LSADC_Channel)))
                        {
                            string selCh = c2Gen2ConfiguredChannels[i].ToString();
                            if (LSADCChan.Equals(selCh))
                            {
                                LSADC_Channel LSADC_Chan = (LSADC_Channel)Enum.Parse(typeof(LSADC_Channel), LSADCChan);
                                Gen1LSADCChannels.Add(LSADC_Chan);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return Gen1LSADCChannels;
        }

        /// <summary>
        /// Single-value form of the name match, returning LSADC_Channel.NONE when no LSADC_Channel
        /// has the same name.
        /// </summary>
        public LSADC_Channel Convert_C2Gen2_LSADC_Channel_To_LSADC_Channel(C2Gen2_LSADC_Channel c2Gen2ConfiguredChannel)
        {
            LSADC_Channel LSADCChan = LSADC_Channel.NONE;
            try
            {
                string selCh = c2Gen2ConfiguredChannel.ToString();
                var LSADCChanList = Enum.GetNames(typeof(LSADC_Channel));
                foreach (var LSADCChanName in LSADCChanList)
                {
                    if (LSADCChanName.Equals(selCh))
                    {
                        LSADCChan = (LSADC_Channel)Enum.Parse(typeof(LSADC_Channel), LSADCChanName);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return LSADCChan;
        }


    }
}
