/*
 * Decodes raw ADC byte buffers into timestamped chunks of per-channel 12-bit samples, and answers
 * queries over the stored chunks. In each buffer the first two header bytes give a little-endian
 * count of valid bytes. Samples follow LSADC_BUF_LEN_HDR as two-byte words: the high nibble of the
 * second byte is the channel, and the other 12 bits are the value. DecodeLSADCRawData fills
 * CurrentADCChunk until a channel-15 timestamp closes it into AdcDataStore. DecodeQdData turns
 * each 12-byte record into its own chunk in QdDataStore, and the HSADC methods fill HsadcData. The
 * public query methods then select stored chunks by timestamp range.
 */
using AppFrameWork.RealTimeDataModule;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AppFrameWork
{
    public partial class GRLRTDataManager
    {
        /// <summary>
        /// Builds the waveform file path for the current HSADC capture and replaces any existing
        /// file there. It registers a BRIVATRAWfm writer under key 40 in this instance's and the
        /// host RTDataManager's signal dictionaries, streams the CC line data into it, and records
        /// the capture in HSADCCfg.TraceFiles. Exceptions are logged and swallowed, so a failure
        /// partway leaves the earlier steps done, for example a deleted file with no trace entry.
        /// </summary>
        public void SaveHSADCMultipCap()
        {
            try
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "HSADCMultiCap Start of new capture:::", DebLogIdentifier.NONE);
                string filePath = "";
                string dcLvl = HSADCVcLev.ToString();
                // Only the assignment of an empty string depends on the level. With None the name
                // gets an empty level part, e.g. "User_DUT__CCLine_CH_HSADC.gwfm", and every later
                // step runs for all levels.
                if (HSADCVcLev == HSADCVcVltLev.None)
                    dcLvl = "";

                    filePath = string.Format(@"{0}{1}_{2}_{3}_CCLine_CH_HSADC.gwfm", FWAppObj.FWHost.RTDataManager.m_StrSignalPlotFolderLoc, HSADCUserDef, HSADCDUTTy, dcLvl);
                    // A file of the same name is removed before the writer is created, so the
                    // capture starts from an empty file. The removal is logged under an
                    // error-style message.
                    if (System.IO.File.Exists(filePath))
                    {
                        System.IO.File.Delete(filePath);
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "HSADC Multi cap error:: File delete " + filePath, DebLogIdentifier.NONE);
                    }

                    BRIVATRAWfm ob1 = new BRIVATRAWfm(filePath, true, BRIVATRAWfmType.AdcWaveForm);
                    ob1.SetStreamProperties(-1, LSADCSampleRate, SubSamplingRatioHSADC, 0, 12, 0, 0, false, false, 40);
                    // Key 40 is both the last argument to SetStreamProperties and the dictionary
                    // key. The indexer-or-Add pattern replaces a writer from an earlier capture
                    // instead of throwing on a duplicate key.
                    if (m_DictBrivatraWmfSignalData.ContainsKey(40))
                        m_DictBrivatraWmfSignalData[40] = ob1;
                    else
                        m_DictBrivatraWmfSignalData.Add(40, ob1);
                    // The same writer is also stored in the host's RTDataManager dictionary. If
                    // that manager is this instance, the second block just reassigns the same
                    // entry.
                    if (FWAppObj.FWHost.RTDataManager.m_DictBrivatraWmfSignalData.ContainsKey(40))
                        FWAppObj.FWHost.RTDataManager.m_DictBrivatraWmfSignalData[40] = ob1;
                    else
                        FWAppObj.FWHost.RTDataManager.m_DictBrivatraWmfSignalData.Add(40, ob1);

                    // The writer is registered under key 40 before the HSADC CC line data is
                    // transferred to the path.
                    TransferDataToFile(filePath, LSADC_Channel.HSADC_CCLine);
               
                // The trace entry is added only if every earlier step completed without throwing.
                HSADCCaptureDetails captureDetails = new HSADCCaptureDetails(HSADCUserDef, filePath, HSADCDUTTy, HSADCVcLev);
                HSADCCfg.TraceFiles.Add(captureDetails);

            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + " - " + ex.ToString(), DebLogIdentifier.NONE);
            }
        }
        /// <summary>
        /// Builds a little-endian integer from readData[StInd..SpInd) by OR-ing each byte shifted 8
        /// bits further than the one before. For example, bytes 0x34, 0x12 give 0x1234 = 4660. The
        /// bytes are OR-ed into the caller's val, so val must start at zero to get a fresh result.
        /// An index past the end is caught and logged, and val then keeps the bytes already merged.
        /// </summary>
        private void DecodeVal(List<byte> readData, ref long val, int StInd, int SpInd)
        {
            try
            {
                byte j = 0;
                string hexDump = "";

                // The hex dump and the decimal result are both written to the debug log after the
                // loop.
                for (int i = StInd; i < SpInd; i++)
                {
                    hexDump += "0x" + readData[i].ToString("X") + " ";
                    ulong tempval = (ulong)readData[i] << j;
                    val = val | (Int64)tempval;
                    j = (byte)(j + 8);
                }
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "HSADCMultiCap " + hexDump, DebLogIdentifier.NONE);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("HSADCMultiCap Value: {0}", val), DebLogIdentifier.NONE);
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + " - " + Ex.ToString(), DebLogIdentifier.NONE);
            }
        }
        /// <summary>
        /// Decodes one multi-capture HSADC buffer. A run of HSADCCWCount 0xFF bytes marks the next
        /// capture; bytes from three before the run's last byte onward go to PartialMetaData and
        /// are not decoded as samples. From 20 held bytes on, the first 20 go to
        /// DecodeMetaDataHSADC_MultiCap, and any remainder is decoded recursively as the next
        /// capture's data.
        /// </summary>
        private void DecodeData_MultiCap(List<byte> readData)
        {
            try
            {
                int CWCnt = 0;
                int CWInd = 0;
                FindStartPattern(readData, ref CWCnt, ref CWInd);
                // The default bound is Count - 1, so a pair is read only when its second byte
                // exists. An odd trailing byte is skipped.
                int ValidCount = readData.Count - 1;
                // A new list is assigned on every call, so the held bytes come only from this
                // buffer.
                PartialMetaData = new List<byte>();
                if (CWCnt == HSADCCWCount)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "HSADCMultiCap New start pattern found", DebLogIdentifier.NONE);
                    // Example: if the run ends at CWInd = 103, held bytes start at index 100 and
                    // ValidCount is 99. The sample loop then reads pairs up to i = 98, which uses
                    // bytes 98 and 99.
                    ValidCount = CWInd - 3 - 1;//1 for FF
                    for (int i = CWInd - 3; i < readData.Count; i++)
                    {
                        PartialMetaData.Add(readData[i]);
                    }
                }
                else
                {
                    int count = 0;
                    // With no complete run, the last three bytes are kept in reverse order as a
                    // possible split marker. A buffer shorter than three bytes throws here, and
                    // the catch below logs it.
                    for (int i = readData.Count - 1; i > readData.Count - 4; i--)
                    {
                        PartialMetaData.Add(readData[i]);
                        if (readData[i] == 0xFF)
                            count++;
                    }

                    // The three bytes are kept only when two or three of them are 0xFF. In this
                    // branch they are still decoded as samples, because ValidCount was not
                    // shortened.
                    if (count <= 1)
                        PartialMetaData = new List<byte>();
                }

                // Samples are skipped while HsadcData has no timestamp.
                if (HsadcData.TimeStamp > 0)
                {
                    for (int i = 0; i < ValidCount; i += 2)
                    {
                        // Example: bytes 0x34, 0x5A give channel 5 and value 0xA34 = 2612.
                        int sampleChannel = readData[i + 1] >> 4;
                        int sampleValue = ((readData[i + 1] & 0x0F) << 8) | readData[i];

                        if (HsadcData.ChannelInfo.ContainsKey(sampleChannel))
                        {
                            HsadcData.ChannelInfo[sampleChannel].AddPoint((UInt16)sampleValue);
                        }
                        else
                        {
                            // A channel seen for the first time is created holding this sample;
                            // later samples are appended with AddPoint.
                            HsadcData.AddChannel(sampleChannel, (UInt16)sampleValue, 0, -1);
                        }
                    }

                    // RecordLength follows the sample count of channel 0 only.
                    if (HsadcData.ChannelInfo.ContainsKey(0))
                    {
                        HsadcData.RecordLength = HsadcData.ChannelInfo[0].Data.Count;
                    }
                }
                // The recursive call decodes the bytes after the 20-byte block. It cuts again at
                // its own marker, so several captures in one buffer are handled in turn.
                if (PartialMetaData.Count >= 20)
                {
                    DecodeMetaDataHSADC_MultiCap(PartialMetaData.GetRange(0, 20));
                    int num = PartialMetaData.Count - 20;
                    if (num != 0)
                        DecodeData_MultiCap(PartialMetaData.GetRange(20, num));
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + " - " + Ex.ToString(), DebLogIdentifier.NONE);
            }
        }
        /// <summary>
        /// Finds the first run of HSADCCWCount consecutive 0xFF bytes. CWInd follows the latest
        /// 0xFF in the current run, and both values reset to 0 on any other byte. After a completed
        /// run, CWInd is the run's last index; e.g. with a count of 4 and 0xFF at 10..13, the
        /// result is CWCnt 4 and CWInd 13. If no run completes, the result is a trailing partial
        /// run, or 0 and 0. The caller must pass CWCnt as 0, because the count continues from its
        /// value.
        /// </summary>
        private void FindStartPattern(List<byte> readData, ref int CWCnt, ref int CWInd)
        {
            try
            {
                for (int i = 0; i < readData.Count; i++)
                {
                    if (readData[i] == 0xFF)
                    {
                        CWInd = i;
                        CWCnt = CWCnt + 1;
                    }
                    else
                    {
                        CWCnt = 0;
                        CWInd = 0;
                    }
                    if (CWCnt == HSADCCWCount)
                    {
                        break;
                    }
                }
            }
            catch (Exception Ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + " - " + Ex.ToString(), DebLogIdentifier.NONE);
            }
        }

        /// <summary>
        /// Decodes one HSADC DMA buffer into HsadcData. Bytes 0-1 give the valid byte count. If
        /// HsadcData has no timestamp yet, the first 8 bytes after the header form the timestamp of
        /// a new RTDataChunk, and decoding starts after them. Later buffers append to the same
        /// chunk. This path does not clamp the length to the buffer size.
        /// </summary>
        private void DecodeHSADCData(AdcRawData chDataArr)
        {
            int initIndex = 0;

            byte[] readData = chDataArr.RawByteArray;
            int HSADCRecordLen = readData[0];
            HSADCRecordLen = HSADCRecordLen | (readData[1] << 8);
            if (HsadcData.TimeStamp == 0)
            {
                // Each of four two-byte words gives 12 bits: the low byte plus the low nibble of
                // the high byte, with the channel nibble masked off. The words are placed at bits
                // 0, 12, 24 and 36, making a 48-bit value. Example: 12-bit parts 0x001 and 0x002
                // followed by zeros give 0x2001 = 8193.
                long HsadcDataTimeStamp = ((((readData[LSADC_BUF_LEN_HDR + 7] & 0x0FL) << 8) | (readData[LSADC_BUF_LEN_HDR + 6])) << 36) |
                                                ((((readData[LSADC_BUF_LEN_HDR + 5] & 0x0FL) << 8) | (readData[LSADC_BUF_LEN_HDR + 4])) << 24) |
                                                ((((readData[LSADC_BUF_LEN_HDR + 3] & 0x0FL) << 8) | (readData[LSADC_BUF_LEN_HDR + 2])) << 12) |
                                                (((readData[LSADC_BUF_LEN_HDR + 1] & 0x0FL) << 8) | (readData[LSADC_BUF_LEN_HDR + 0]));
                HsadcData = new RTDataChunk(HsadcDataTimeStamp, 0, 0);
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "DecodeHSADCData():Initial TimeStamp value is zero and Get TimeStamp value from HSADC raw data", DebLogIdentifier.NONE);
                initIndex = 8;
            }

            // Endindex does not include initIndex, so on the first buffer the 8 timestamp bytes
            // count toward HSADCRecordLen. The loop stops before Endindex - 1, so both bytes of
            // each pair lie within the valid range.
            int Endindex = LSADC_BUF_LEN_HDR + HSADCRecordLen;
            for (int i = LSADC_BUF_LEN_HDR + initIndex; i < Endindex - 1; i += 2)
            {
                int sampleChannel = readData[i + 1] >> 4;
                int sampleValue = ((readData[i + 1] & 0x0F) << 8) | readData[i];

                if (HsadcData.ChannelInfo.ContainsKey(sampleChannel))
                {
                    HsadcData.ChannelInfo[sampleChannel].AddPoint((UInt16)sampleValue);
                }
                else
                {
                    HsadcData.AddChannel(sampleChannel, (UInt16)sampleValue, 0, -1);
                }
            }

            if (HsadcData.ChannelInfo.ContainsKey(0))
            {
                HsadcData.RecordLength = HsadcData.ChannelInfo[0].Data.Count;
            }
        }

        /// <summary>
        /// Decodes one LSADC DMA buffer into chunks that span buffers, because CurrentADCChunk
        /// persists between calls. Sample words are appended to the current chunk by channel. A
        /// channel-15 word carries a timestamp that closes the current chunk and opens a new one;
        /// closing totals the chunk's samples, stores it in AdcDataStore and, when logging is on,
        /// updates the debug statistics.
        /// </summary>
        private void DecodeLSADCRawData(AdcRawData chDataArr)
        {
            m_DMAReadCount++;
            // The counter is incremented before the check, so only the read that brings it to 1 is
            // discarded.
            if (m_DMAReadCount < 2)
            {
                return;
            }

            // The header check runs even for short buffers, since it reads bytes 0 to 3 of the
            // array directly.
            if (m_SelfDiagnosisEnabled)
                ValidateHeader(chDataArr.RawByteArray);
            long timeStamp = 0;
            
            // Buffers of four bytes or fewer are treated as having no payload.
            if (chDataArr.ByteCount > 4)
            {
                byte[] readData = chDataArr.RawByteArray;
                int length = readData[0];
                length |= readData[1] << 8;

                if (length > 0)
                {
                    int pixelData = 0;
                    int cnlNo = 0;

                    // A reported length larger than the bytes after the header is clamped and
                    // counted in m_InvalidBuffCount. For example, if 900 bytes are reported but
                    // only 600 follow the header, decoding stops after 600.
                    if (length > (chDataArr.ByteCount - LSADC_BUF_LEN_HDR))
                    {
                        m_InvalidBuffCount++;
                        DisplayMessage("Error: Invalid buffer length reported in data streamer : " + length.ToString() + " bytes,", m_InvalidBuffCount, "");
                        length = chDataArr.ByteCount - LSADC_BUF_LEN_HDR;
                    }

                    int endIndx = LSADC_BUF_LEN_HDR + length;
                    for (int i = LSADC_BUF_LEN_HDR; i < endIndx - 1; i += 2)
                    {
                        cnlNo = readData[i + 1] >> 4;
                        pixelData = ((readData[i + 1] & 0x0F) << 8) | readData[i];


                        // A channel-15 word starts eight timestamp bytes, decoded as the same
                        // 48-bit layout as in DecodeHSADCData.
                        if (cnlNo == 15)
                        {
                            // If the eight bytes don't all fit, timeStamp keeps its earlier value
                            // in this call (0 if none), and the chunk is still closed and reopened
                            // with that value.
                            if (i + 8 <= readData.Length)
                            {
                                m_InvalidTimestampCount++;
                                timeStamp = ((((readData[i + 7] & 0x0FL) << 8) | (readData[i + 6])) << 36) |
                                ((((readData[i + 5] & 0x0FL) << 8) | (readData[i + 4])) << 24) |
                                 ((((readData[i + 3] & 0x0FL) << 8) | (readData[i + 2])) << 12) |
                                 (((readData[i + 1] & 0x0FL) << 8) | (readData[i]));

                                // Adding 6 here and 2 in the loop header skips all eight timestamp
                                // bytes.
                                i = i + 6;
                                // A timestamp lower than the chunk in progress counts as out of
                                // order. Setting the chunk's TimeStamp to 0 keeps the block below
                                // from storing it. Up to the first 1024 bytes are logged as
                                // two-digit hex.
                                if (CurrentADCChunk.TimeStamp > timeStamp)
                                {
                                    string strLog = "Current timestamp" + timeStamp.ToString("X")+ " previous timestamp value : " + CurrentADCChunk.TimeStamp.ToString("X") + Environment.NewLine;
                                    strLog += " dma read Count " + m_DMAReadCount.ToString()+ ",";

                                    CurrentADCChunk.TimeStamp = 0; // this will force new chunk to the data streamer
                                    int arrayLength = readData.Length;
                                    if (arrayLength > 1024)  // limit to only 1 packet
                                        arrayLength = 1024;
                                    for (int j = 0; j < arrayLength; j ++)
                                    {
                                        strLog += readData[j].ToString("X").ToUpper().PadLeft(2, '0') + ",";
                                    }

                                    DisplayMessage("Error: Invalid timestamp detcted in data streamer : ", m_InvalidTimestampCount, strLog);
                                }
                            }

                            // A chunk whose TimeStamp is 0 is not stored. This covers the
                            // out-of-order reset above and a chunk opened with timestamp 0.
                            if (CurrentADCChunk != null)
                            {
                                if (CurrentADCChunk.TimeStamp != 0) // not a new chunk
                                {
                                    // The check compares against the last stored chunk before the
                                    // current one is added. It needs at least two stored chunks.
                                    if (m_SelfDiagnosisEnabled && AdcDataStore.Count > 1)
                                        ValidateChunkDataAndTimeStampInterval(CurrentADCChunk, AdcDataStore.Last());
                                    // ValidSampleCount is recomputed as the sum over all channels;
                                    // e.g. 50 and 48 samples give 98.
                                    CurrentADCChunk.ValidSampleCount = 0;
                                    foreach (KeyValuePair<int, RTChannelData> chData in CurrentADCChunk.ChannelInfo)
                                    {
                                        CurrentADCChunk.ValidSampleCount += chData.Value.Data.Count;
                                    }
                                    AdcDataStore.Add(CurrentADCChunk);


                                    // m_LastADCTimeStamp takes the timestamp that opens the next
                                    // chunk, not the timestamp of the chunk just stored.
                                    m_LastADCTimeStamp = timeStamp;
                                    if (m_LogEnabled)
                                    {
                                        // A debug entry is added only the first time a timestamp
                                        // is seen. m_ChannelSampleCount keeps running totals per
                                        // channel over every stored chunk.
                                        if (!m_DebugData.ContainsKey(CurrentADCChunk.TimeStamp))
                                        {
                                            m_DebugData.Add(CurrentADCChunk.TimeStamp, new DebugData(CurrentADCChunk.TimeStamp, CurrentADCChunk));
                                        }
                                        foreach (int channelNumber in CurrentADCChunk.ChannelInfo.Keys)
                                        {
                                            RTChannelData channelData = CurrentADCChunk.ChannelInfo[channelNumber];
                                            if (m_ChannelSampleCount.ContainsKey(channelNumber))
                                            {
                                                m_ChannelSampleCount[channelNumber] += channelData.Data.Count;
                                            }
                                            else
                                            {
                                                m_ChannelSampleCount.Add(channelNumber, channelData.Data.Count);
                                            }
                                        }
                                    }
                                }
                            }
                            //Initialize the chunk 
                            CurrentADCChunk = new RTDataChunk(timeStamp, (int)(m_TicksPer100Samples / 100), length);
                        }
                        else
                        {
                            //Update the chunk with the channel data.
                            if (CurrentADCChunk.ChannelInfo.ContainsKey(cnlNo))
                            {
                                CurrentADCChunk.ChannelInfo[cnlNo].AddPoint((UInt16)pixelData);
                            }
                            else
                            {
                                // A channel first seen in this chunk is created with
                                // SAMPLE_PER_MILLISECOND; its later words are appended.
                                CurrentADCChunk.AddChannel(cnlNo, (UInt16)pixelData, SAMPLE_PER_MILLISECOND, -1);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decodes buffers of fixed 12-byte records. Each record holds an 8-byte little-endian
        /// timestamp and two sample words, and becomes its own RTDataChunk in QdDataStore. No read
        /// is skipped and no chunk carries over between calls; only m_QdTimestampFragmentByteCount
        /// does.
        /// </summary>
        private void DecodeQdData(AdcRawData chDataArr)
        {
            m_DMAReadCount++;

            if (chDataArr.ByteCount > 4)
            {
                byte[] readData = chDataArr.RawByteArray;
                int length = readData[0];
                length |= readData[1] << 8;

                if (length > 0)
                {
                    // As in DecodeLSADCRawData, the length is checked against and clamped to the
                    // bytes received after the header.
                    if (length > (chDataArr.ByteCount - LSADC_BUF_LEN_HDR))
                    {
                        string errorText = "Invalid Valid Bytes Count : " + length.ToString() + " Bytes";
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "Error in DecodeQDdata -> " + errorText, DebLogIdentifier.NONE);
                        length = chDataArr.ByteCount - LSADC_BUF_LEN_HDR;
                    }

                    // The end is extended by the fragment count from the previous call. A record
                    // starts only if all 12 bytes fit before endIndx. Example: with length 30,
                    // records start at the header and at header + 12, and the last 6 bytes are
                    // left unread.
                    int endIndx = LSADC_BUF_LEN_HDR + length + m_QdTimestampFragmentByteCount;
                    for (int i = LSADC_BUF_LEN_HDR; i <= endIndx - 12; i += 12)
                    {
                        // If a record would run past the array, the overhang is saved. A record at
                        // index 1000 in a 1006-byte array leaves 6. A complete record resets the
                        // count to 0.
                        if (i + 12 <= readData.Length)
                        {
                            m_QdTimestampFragmentByteCount = 0;
                            // All 64 bits are used, unlike the 48-bit LSADC layout; e.g. bytes
                            // 0x10, 0x27 followed by zeros give 10000.
                            long timeStamp = ((((Int64)readData[i + 7]) << 56) | (((Int64)readData[i + 6]) << 48) |
                                     (((Int64)readData[i + 5]) << 40) | (((Int64)readData[i + 4]) << 32) |
                                     (((Int64)readData[i + 3]) << 24) | (((Int64)readData[i + 2]) << 16) |
                                     (((Int64)readData[i + 1]) << 8) | readData[i + 0]);

                            int port1CnlNo = readData[i + 9] >> 4;
                            int port1PixelData = ((readData[i + 9] & 0x0F) << 8) | readData[i + 8];

                            int port2CnlNo = readData[i + 11] >> 4;
                            int port2PixelData = ((readData[i + 11] & 0x0F) << 8) | readData[i + 10];
                            // Each record passes the buffer's length, so every chunk from one
                            // buffer gets the same value.
                            RTDataChunk DataObj = new RTDataChunk(timeStamp, 0, length);

                            DataObj.AddChannel(port1CnlNo, (UInt16)port1PixelData, SAMPLE_PER_MILLISECOND, -1);

                            // If both ports report the same channel number, that channel ends up
                            // with two points in one chunk.
                            if (DataObj.ChannelInfo.ContainsKey(port2CnlNo))
                            {
                                DataObj.ChannelInfo[port2CnlNo].AddPoint((UInt16)port2PixelData);
                            }
                            else
                            {
                                DataObj.AddChannel(port2CnlNo, (UInt16)port2PixelData, SAMPLE_PER_MILLISECOND, -1);
                            }
                            QdDataStore.Add(DataObj);

                            if (m_LogEnabled)
                            {
                                // Only the first record with a given timestamp gets a debug entry.
                                if (!m_DebugData.ContainsKey(DataObj.TimeStamp))
                                {
                                    m_DebugData.Add(DataObj.TimeStamp, new DebugData(DataObj.TimeStamp, DataObj));
                                }
                            }
                        }
                        else
                        {
                            m_QdTimestampFragmentByteCount = ((i + 12) - readData.Length);
                        }
                    }
                }
            }
        }
        private void DecodeHSADCRawVDPWR(AdcRawData chDataArr)
        {
            // All decoding is delegated to hsadcVDPWRDecoder.
            hsadcVDPWRDecoder.Decode(chDataArr);
        }

        /// <summary>
        /// Writes errorLog followed by debugLog to the debug logger at STATUS level.
        /// </summary>
        private void DisplayMessage(string errorLog, int errorOccCount, string debugLog)
        {
            string infoLog = errorLog + "Please report this to JalviRia (support@jalviria.example) along with test report and the log file (" + FWAppObj.FWHost.AppDataFolder + "DebugLogger.log). You may continue to use this controller, JalviRia will report back if any action is required.";
            debugLog = errorLog + debugLog;
            FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, debugLog, DebLogIdentifier.NONE);
        }

        /// <summary>
        /// Reads the DMA header: bytes 0-1 are the little-endian valid byte count, byte 2 is the
        /// DMA index, and byte 3 is the overflow count. It only writes STATUS log entries and
        /// changes no state.
        /// </summary>
        private void ValidateHeader(byte[] readBytes)
        {
            int validByteCount = readBytes[0];
            validByteCount |= readBytes[1] << 8;
            int dmaIndex = readBytes[2];
            int dmaOverflowCount = readBytes[3];


            // Will always set to zero, for HST platform.
            // dma index will go upto 3 , if the LSADC buffer length configured for buffer size
            if (dmaIndex == 0)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, string.Format("DMA index set to {0} in dma read number {1}", dmaIndex, m_DMAReadCount), DebLogIdentifier.NONE);
            }
            // The word ending at the valid byte count is treated as the buffer's last sample; e.g.
            // a count of 100 uses bytes 99 and 100. An all-zero word there is reported as missing
            // data, with every byte listed in decimal.
            if (validByteCount > 0 && validByteCount < readBytes.Length)
            {
                int cnlNo = readBytes[validByteCount] >> 4;
                int lastPixelData = ((readBytes[validByteCount] & 0x0F) << 8) | readBytes[validByteCount - 1];

                if (cnlNo == 0 && lastPixelData == 0)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, string.Format("DMA Read Header Issue :: No Data present at the end of the chunk in DMA Read number {0} \n Raw Bytes : {1}", m_DMAReadCount, string.Join(",", readBytes)), DebLogIdentifier.NONE);
                }
            }
            else if (validByteCount != 0)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, string.Format("DMA Read Header Issue :: Invalid DMA read size, Valid byte count in header {0}, Number of bytes received {1} \n Raw Bytes : {2}", validByteCount, readBytes.Length, string.Join(",", readBytes)), DebLogIdentifier.NONE);
            }

            // Any nonzero overflow count is logged with the current read number.
            if (dmaOverflowCount > 0)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, string.Format("DMA Read Header Issue ::DMA Overflow indicated in DMA read count {0}, Overflow count {1}", m_DMAReadCount, dmaOverflowCount), DebLogIdentifier.NONE);
            }
        }

        /// <summary>
        /// The first call with increasing timestamps learns the expected interval between chunks,
        /// and later calls compare against it; a non-increasing pair is logged and the learning is
        /// retried on the next call. After learning, each channel's sample count is checked, and
        /// the channel set is compared with m_DictBrivatraWmfSignalData in both directions.
        /// Findings are only logged.
        /// </summary>
        private void ValidateChunkDataAndTimeStampInterval(RTDataChunk currentChunk, RTDataChunk previousChunk)
        {
            if (m_ExpectedTimeStampDiffrence == 0)
            {
                if (currentChunk.TimeStamp > previousChunk.TimeStamp)
                    m_ExpectedTimeStampDiffrence = currentChunk.TimeStamp - previousChunk.TimeStamp;
                else
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, string.Format("DMA Read Issue :: Current time stamp - {0}, less than previous time stamp {1}.", currentChunk.TimeStamp, previousChunk.TimeStamp), DebLogIdentifier.NONE);
            }

            else
            {
                long timestampInterval = currentChunk.TimeStamp - previousChunk.TimeStamp;
                if (m_ExpectedTimeStampDiffrence != timestampInterval)
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, string.Format("DMA Read Issue :: Diffrence between current and previous timestamp [{0}] deviating from expected value [{1}] in DMA read count {2}.", timestampInterval, m_ExpectedTimeStampDiffrence, m_DMAReadCount), DebLogIdentifier.NONE);
                }
                // Example: an interval of 10000 ticks with TicksPer100Samples 5000 gives 200
                // expected samples. A channel with 206 is reported and one with 205 is not. Having
                // fewer samples is never reported by this check.
                int maxSamplingPerTick = (int)(timestampInterval * 100 / TicksPer100Samples);

                foreach (int channelNumber in currentChunk.ChannelInfo.Keys)
                {
                    int channelSampleCount = currentChunk.ChannelInfo[channelNumber].Data.Count;
                    if ((channelSampleCount - maxSamplingPerTick) > 5)
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, string.Format("DMA Read Issue :: Invalid number of samples {0} detected for channel {1} in chunk with timestamp {2}, Expected sample count to be {3}", channelSampleCount, channelNumber, currentChunk.TimeStamp, maxSamplingPerTick), DebLogIdentifier.NONE);
                    }
                    if (!m_DictBrivatraWmfSignalData.Keys.Contains(channelNumber))
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, string.Format("DMA Read Issue :: Invalid channel number {0} detected in DMA read data, Contains  {1} samples", channelNumber, channelSampleCount), DebLogIdentifier.NONE);
                    }
                }

                foreach (int configuredCh in m_DictBrivatraWmfSignalData.Keys)
                {
                    if (!currentChunk.ChannelInfo.Keys.Contains(configuredCh))
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, string.Format("DMA Read Issue :: Configrued channel number {0}, not detected in chunk with timestamp {1}", configuredCh, currentChunk.TimeStamp), DebLogIdentifier.NONE);
                    }
                }

            }
        }


        /// <summary>
        /// Returns the slew rate measured on LSADC channel 3 around the requested time, or -1 if the crossing times are not found.
        /// </summary>
        public double GetSlewRateTimingUsingLSADC(double ReqTime, double timeinterval, out double startTiming, out double stopTiming, out bool IsRising)
        {
            // The result stays -1 if either crossing tick is not positive or an exception occurs.
            double postSlewRateVal = -1;
            startTiming = 0;
            stopTiming = 0;
            double timingVal = 0, actualTimingVal = 0, actualTimingTemp = 0;
            IsRising = false;
            try
            {
                // The levels before and after the edge are averaged on channel 3: 0.05 s before
                // ReqTime, and 0.005 s after ReqTime + timeinterval.
                double dPrevVolt = GetAverageValue(3, ReqTime - 0.05, 0.01, true);
                double dnextVolt = GetAverageValue(3, ReqTime + timeinterval + 0.005, 0.01, true);
                double actualVoltageDiff = Math.Abs(dPrevVolt - dnextVolt);
                // The result is this difference times 1000, divided by the crossing gap times 1e6.
                // Example: levels 5 and 0 with crossings 2 ms apart give 5000 / 2000 = 2.5.
                double voltageDiffTolerance = actualVoltageDiff * 1000;

                if (dPrevVolt < dnextVolt)
                {
                    IsRising = true;
                }
                else
                {
                    IsRising = false;
                }
                // Both thresholds are moved 0.5 inward so the crossings are found inside the
                // transition. A rise from 0 to 5 uses 0.5 and 4.5; a fall from 5 to 0 uses 4.5 and
                // 0.5.
                double tolerance = 0.5;
                double dnextVoltWithTolerance = dnextVolt;
                double dPrevVoltWithTolerance = dPrevVolt;
                if (IsRising)
                {
                    dPrevVoltWithTolerance = dPrevVolt + tolerance;
                    dnextVoltWithTolerance = dnextVolt - tolerance;
                }
                else
                {
                    dPrevVoltWithTolerance = dPrevVolt - tolerance;
                    dnextVoltWithTolerance = dnextVolt + tolerance;
                }
                timingVal = 0.5;

                startTiming = GetClockTickForValue(3, ReqTime, timingVal, dPrevVoltWithTolerance, IsRising);
                stopTiming = GetClockTickForValue(3, ReqTime, timingVal, dnextVoltWithTolerance, IsRising);
                double dStartTime = 0;
                double dStopTime = 0;
                // The out values keep the raw tick results even when one of them is not positive.
                if (startTiming > 0 && stopTiming > 0)
                {
                    dStartTime = GetTimeForTicks((long)startTiming);
                    dStopTime = GetTimeForTicks((long)stopTiming);

                    actualTimingTemp = Math.Abs(dStartTime - dStopTime);
                    actualTimingVal = actualTimingTemp * 1000000.0;
                    postSlewRateVal = voltageDiffTolerance / actualTimingVal;
                }
                else
                {
                    postSlewRateVal = -1;
                }
                // The log entry is written whether or not a slew rate was found.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, @"Slew Rate Check using LSADC " + $"ReqTime {ReqTime} \n" +
                    $"dnextVolt {dnextVolt} dPrevVolt {dPrevVolt} IsRising {IsRising} actualVoltageDiff {actualVoltageDiff} \n" +
                    $"dnextVoltWithTolerance {dnextVoltWithTolerance} dPrevVoltWithTolerance {dPrevVoltWithTolerance} \n" +
                    $"dStartTime {dStartTime} dStopTime {dStopTime} actualTimeDiff {actualTimingTemp} \n" +
                    $"slewRateValue {postSlewRateVal}", DebLogIdentifier.NONE);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "GetSlewRateTiming -->>" + ex.ToString(), DebLogIdentifier.NONE);
            }
            return postSlewRateVal;
        }


        /// <summary>
        /// Gets all samples of the given channel for the requested time interval starting at startTime.
        /// If startTime is zero, the first chunk's timestamp is used.
        /// If timeIntervalInSeconds is zero, the complete capture is included.
        /// The data is taken from the 12-bit ADC.
        /// </summary>
        public List<double> GetSamples(int channelNumber, double startTime, double timeIntervalInSeconds)
        {
            List<double> Samples = new List<double>();
            // A start of 0 defaults to the first chunk's timestamp, and an interval of 0 runs to
            // the last chunk's. Because both comparisons below are strict, the chunks at exactly
            // the start and stop are left out. With first 1000, last 9000 and both inputs 0,
            // neither of those two chunks contributes.
            long startTimeStamp = GetTicksForTime(startTime);
            long timeIntervalIn100nsTicks = GetTicksForTime(timeIntervalInSeconds);
            // The list is read under a lock on the AdcDataStore object.
            lock (AdcDataStore)
            {
                if (startTimeStamp == 0)
                {
                    if (AdcDataStore.Count > 0)
                        startTimeStamp = AdcDataStore.First().TimeStamp;
                }
                if (timeIntervalIn100nsTicks == 0)
                {
                    if (AdcDataStore.Count > 0)
                        timeIntervalIn100nsTicks = AdcDataStore.Last().TimeStamp - startTimeStamp;
                }

                long stopTimeStamp = startTimeStamp + timeIntervalIn100nsTicks;

                foreach (RTDataChunk Chunk in AdcDataStore)
                {
                    if (Chunk.ChannelInfo.ContainsKey(channelNumber))
                    {
                        if (Chunk.TimeStamp > startTimeStamp && Chunk.TimeStamp < stopTimeStamp)
                            Samples.AddRange(Decode12BitADCValue(channelNumber, Chunk.ChannelInfo[channelNumber].Data, true));
                    }

                    // The loop ends at the first chunk past the stop time, which relies on
                    // ascending timestamps. Chunks without the channel are still checked for this
                    // stop.
                    if (Chunk.TimeStamp > stopTimeStamp)
                    {
                        break;
                    }
                }
            }
            return Samples;
        }


        /// <summary>
        /// Uses the same range rules as GetSamples, but returns whole matching chunks with all
        /// their channels. Exceptions are logged, and a partial list is returned.
        /// </summary>
        public List<RTDataChunk> GetSamples_with_Chunk(int channelNumber, double startTime, double timeIntervalInSeconds)
        {
            List<RTDataChunk> Samples = new List<RTDataChunk>();
            try
            {
                long startTimeStamp = GetTicksForTime(startTime);
                long timeIntervalIn100nsTicks = GetTicksForTime(timeIntervalInSeconds);
                lock (AdcDataStore)
                {
                    if (startTimeStamp == 0)
                    {
                        if (AdcDataStore.Count > 0)
                            startTimeStamp = AdcDataStore.First().TimeStamp;
                    }
                    if (timeIntervalIn100nsTicks == 0)
                    {
                        if (AdcDataStore.Count > 0)
                            timeIntervalIn100nsTicks = AdcDataStore.Last().TimeStamp - startTimeStamp;
                    }

                    long stopTimeStamp = startTimeStamp + timeIntervalIn100nsTicks;

                    foreach (RTDataChunk Chunk in AdcDataStore)
                    {
                        if (Chunk.ChannelInfo.ContainsKey(channelNumber))
                        {
                            if (Chunk.TimeStamp > startTimeStamp && Chunk.TimeStamp < stopTimeStamp)
                                Samples.Add(Chunk);
                        }

                        if (Chunk.TimeStamp > stopTimeStamp)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + ex.ToString(), DebLogIdentifier.NONE);
            }
            return Samples;
        }

        /// <summary>
        /// For each requested channel it collects converted and raw samples in range and smooths
        /// both with a MovingAverageSize window. It reports min, max, a midpoint "average" and the
        /// smoothed series. Channels with no samples in range are left out of the result.
        /// </summary>
        public List<LSADC_DMARead> GetConfiguredChannelSamples(List<LSADC_Channel> channelsList, double startTime, double timeIntervalInSeconds)
        {
            List<LSADC_DMARead> outputObj = new List<LSADC_DMARead>();
            try
            {
                foreach (LSADC_Channel ch in channelsList)
                {
                    LSADC_DMARead lSDSample = new LSADC_DMARead();
                    lSDSample.Channel = ch;
                    int Cnl = (int)ch;
                    // The external VBUS sense entries map to ADC channels 3 and 12. Every other
                    // entry uses its numeric enum value.
                    if (ch == LSADC_Channel.PORTA_EXT_VBUS_SENSE_VOLTAGE)
                        Cnl = 3;
                    else if (ch == LSADC_Channel.PORTB_EXT_VBUS_SENSE_VOLTAGE)
                        Cnl = 12;
                    List<double> samplesData = new List<double>();
                    List<UInt16> samplesDataInInt = new List<UInt16>();

                    // The range is recomputed for each channel with the same defaults as
                    // GetSamples.
                    long startTimeStamp = GetTicksForTime(startTime);//startTime to clocktick
                    long timeIntervalIn100nsTicks = GetTicksForTime(timeIntervalInSeconds);//timeIntervalInSeconds to clocktick
                    if (startTimeStamp == 0)
                    {
                        if (AdcDataStore.Count > 0)
                            startTimeStamp = AdcDataStore.First().TimeStamp;
                    }
                    if (timeIntervalIn100nsTicks == 0)
                    {
                        if (AdcDataStore.Count > 0)
                            timeIntervalIn100nsTicks = AdcDataStore.Last().TimeStamp - startTimeStamp;
                    }
                    long stopTimeStamp = startTimeStamp + timeIntervalIn100nsTicks;

                    for (int i = 0; i < AdcDataStore.Count; i++)
                    {
                        RTDataChunk Chunk = AdcDataStore[i];

                        if (Chunk.ChannelInfo.ContainsKey(Cnl))
                        {
                            if (Chunk.TimeStamp > startTimeStamp && Chunk.TimeStamp < stopTimeStamp)
                            {
                                samplesData.AddRange(Decode12BitADCValue(Cnl, Chunk.ChannelInfo[Cnl].Data, true));
                                samplesDataInInt.AddRange(Chunk.ChannelInfo[Cnl].Data);
                            }
                        }
                        if (Chunk.TimeStamp > stopTimeStamp)
                        {
                            break;
                        }

                    }

                    if (samplesData.Count > 0 && samplesDataInInt.Count > 0)
                    {
                        double[] samplesArray = samplesData.ToArray();
                        samplesArray = Helpers.MovingAverageForPoints(samplesArray, MovingAverageSize);
                        UInt16[] samplesADCArray = samplesDataInInt.ToArray();
                        samplesADCArray = Helpers.MovingAverageForADCs(samplesADCArray, MovingAverageSize);
                        lSDSample.MinConvertedValue = samplesArray.Min();
                        lSDSample.MaxConvertedValue = samplesArray.Max();
                        // The average is the midpoint of min and max, not the mean; e.g. min 1.0
                        // and max 3.0 give 2.0.
                        lSDSample.AvgConvertedValue = (lSDSample.MaxConvertedValue + lSDSample.MinConvertedValue) / 2;
                        lSDSample.MinADC = samplesADCArray.Min();
                        lSDSample.MaxADC = samplesADCArray.Max();
                        uint tmpMin = lSDSample.MinADC;
                        uint tmpMax = lSDSample.MaxADC;
                        // Integer division truncates, so 100 and 105 give 102.
                        lSDSample.AvgADC = (tmpMax + tmpMin) / 2;
                        lSDSample.DMAConvertedVal.AddRange(samplesArray);
                        for (int i = 0; i < samplesADCArray.Length; i++)
                        {
                            lSDSample.DMAADC.Add(samplesADCArray[i]);
                        }
                        // TimeStamp records the requested startTime, even when 0 made the range
                        // default to the first chunk.
                        lSDSample.TimeStamp = startTime;
                        outputObj.Add(lSDSample);
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, string.Format("{0} - {1}", MethodBase.GetCurrentMethod().Name, ex), DebLogIdentifier.NONE);
            }
            return outputObj;
        }



        /// <summary>
        /// Collects every QdDataStore chunk holding the channel with a timestamp inside the bounds,
        /// including both ends. It decodes the first sample of each. V1 and V2 are the first and
        /// last decoded voltages. With fewer than two matches, both stay 0 and IsRising stays true.
        /// </summary>
        public List<RTDataChunk> TakeAllQDSamples_WithinTime(int channelNumber, long startClockTick, long stopClockTick, out bool IsRising, out double V1_Voltage, out double V2_Voltage)
        {
            IsRising = true;
            List<RTDataChunk> Samples = new List<RTDataChunk>();

            List<double> tVoltages = new List<double>();
            V1_Voltage = 0;
            V2_Voltage = 0;
            try
            {
                RTDataChunk chunk = null;
                // The whole store is scanned with no early exit, so the result does not depend on
                // the store's order.
                for (int i = 0; i < QdDataStore.Count; i++)
                {
                    chunk = QdDataStore[i];
                    //V1 capture,which is taken exactly after Rdson, has timestamp greater than Trst
                    if (chunk.TimeStamp >= startClockTick && chunk.TimeStamp <= stopClockTick)
                    {
                        if (chunk.ChannelInfo.ContainsKey(channelNumber))
                        {
                            Samples.Add(chunk);

                            double tv = Decode12BitADCValue(channelNumber, chunk.ChannelInfo[channelNumber].Data.First(), true);
                            tVoltages.Add(tv);
                        }
                    }
                }
                int chunkCount = tVoltages.Count;
                
                if (chunkCount >= 2)
                {
                    V1_Voltage = tVoltages[0];
                    V2_Voltage = tVoltages[chunkCount - 1];


                    // Equal first and last voltages give IsRising false.
                    if (V1_Voltage < V2_Voltage)
                    {
                        IsRising = true;
                    }
                    else
                    {
                        IsRising = false;
                    }
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, "RTDataManager -->> TakeAllQDSamples_WithinTime -->> " + ex.ToString(), DebLogIdentifier.NONE);
            }
            return Samples;
        }

    }
}
