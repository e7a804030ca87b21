using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AppFrameWork.RealTimeDataModule
{
    /// <summary>
    /// Turns raw VDPWR DMA reads into RTDataChunks, carrying a packet split across reads over to
    /// the next call. State persists between calls, so ResetBuffer must run before a new capture.
    /// </summary>
    public class HSADCRawVDPWRDecoder
    {
        private List<byte> hsadcPartialChunkBuffer = new List<byte>();
        private int hsadcReadCnt = 0;
        private readonly int fwHeaderLen = 12;
        private bool isFirstRead = true;

        public HSADCRawVDPWRDecoder()
        {

        }

        public void Decode(AdcRawData chDataArr)
        {
            try
            {
                // Counted before any check, so the number in the log includes empty reads.
                hsadcReadCnt++;
                if (chDataArr != null &&
                    chDataArr.RawByteArray != null &&
                    chDataArr.ByteCount > 0)
                {
                    byte[] b = chDataArr.RawByteArray;                    
                    // The first two bytes give the valid payload length, little-endian; the
                    // payload starts after the 12-byte firmware header.
                    int dmaByteCnt = (b[0] | (b[1] << 8));
                    if (dmaByteCnt > 0)
                    {
                        List<byte> combinedBytes = new List<byte>();
                        // check in partial chunk buffer
                        if (hsadcPartialChunkBuffer.Count > 0)
                        {
                            combinedBytes.AddRange(hsadcPartialChunkBuffer);
                            // Leftover bytes from the previous read go first so a split packet is
                            // joined in order.
                            hsadcPartialChunkBuffer.Clear();
                        }
                        // get new active data
                        List<byte> activeByteArray = b.ToList();
                        // If the stated length runs past the array, GetRange throws and the read
                        // is only logged.
                        combinedBytes.AddRange(activeByteArray.GetRange(fwHeaderLen, dmaByteCnt));


                        int searchStartIndex = 0;
                        // Only the first read, or the first read after a lost marker, searches for the 0xFF 0xFF 0xFF 0xFF marker;
                        // later reads expect a packet at offset 0 because leftovers are kept from
                        // a packet boundary.
                        if (isFirstRead)
                        {
                            // This is the first read, search for the 4-byte sequence
                            int patternStartIndex = -1;
                            for (int i = 0; i <= combinedBytes.Count - 4; i++)
                            {
                                bool match = true;
                                for (int j = 0; j < 4; j++)
                                {
                                    if (combinedBytes[i + j] != 0xFF)
                                    {
                                        match = false;
                                        break;
                                    }
                                }
                                if (match)
                                {
                                    patternStartIndex = i;
                                    break;
                                }
                            }

                            if (patternStartIndex == -1)
                            {
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, $"DMA read {hsadcReadCnt}: Pattern not found in first read", DebLogIdentifier.NONE);
                                // A first read with no marker is dropped entirely and isFirstRead
                                // stays true, so the next read searches again.
                                return;
                            }

                            searchStartIndex = patternStartIndex;
                            isFirstRead = false;
                        }

                        // 16 bytes is the fixed header: 4 marker, 8 arrival time, 4 info bytes.
                        while (searchStartIndex + 16 <= combinedBytes.Count) // Minimum valid packet size
                        {
                            // Search for the 4-byte sequence 0xFF 0xFF 0xFF 0xFF
                            bool foundSequence = true;
                            for (int i = 0; i < 4; i++)
                            {
                                if (combinedBytes[searchStartIndex + i] != 0xFF)
                                {
                                    foundSequence = false;
                                    break;
                                }
                            }

                            if (!foundSequence)
                            {
                                List<RTDataChunk> q = FWAppObj.FWHost.RTDataManager.HsadcDataStore;
                                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, $"DMA read {hsadcReadCnt}: Pattern not found", DebLogIdentifier.NONE);
                                // On a lost marker the rest of the buffer is discarded, and the
                                // next read searches for the marker again, as a first read does.
                                isFirstRead = true;
                                return;
                            }

                            // Extract the header information
                            int packetStartIndex = searchStartIndex; // Save the starting point of the packet
                            int sequenceStartIndex = packetStartIndex + 4; // Skip 4 bytes sequence
                            int currentByteArrayIndex = sequenceStartIndex;
                            int infoStartIndex = currentByteArrayIndex + 8; // Skip 8 bytes arrival time

                            // Store the partial header in the buffer and wait for the next DMA call
                            if (infoStartIndex + 4 > combinedBytes.Count)
                            {
                                // The whole packet from its marker is kept, so the header is
                                // parsed again once more bytes arrive.
                                hsadcPartialChunkBuffer.AddRange(combinedBytes.Skip(packetStartIndex));
                                break;
                            }

                            //Log Arrival Time (8 bytes, little endian)
                            ulong rawArrivalTime = combinedBytes[currentByteArrayIndex] |
                                                   ((ulong)combinedBytes[currentByteArrayIndex + 1] << 8) |
                                                   ((ulong)combinedBytes[currentByteArrayIndex + 2] << 16) |
                                                   ((ulong)combinedBytes[currentByteArrayIndex + 3] << 24) |
                                                   ((ulong)combinedBytes[currentByteArrayIndex + 4] << 32) |
                                                   ((ulong)combinedBytes[currentByteArrayIndex + 5] << 40) |
                                                   ((ulong)combinedBytes[currentByteArrayIndex + 6] << 48) |
                                                   ((ulong)combinedBytes[currentByteArrayIndex + 7] << 56);
                            // The arrival time is read as unsigned and reinterpreted as signed, so
                            // values with the top bit set become negative.
                            long logArrivalTime = (long)rawArrivalTime;

                            // Fetch the 1-byte number of samples
                            int numberOfSamples = combinedBytes[infoStartIndex];

                            // Fetch the 1-byte TriggerFlag
                            int triggerFlag = combinedBytes[infoStartIndex + 1];

                            // Fetch the 1-byte reserved field
                            int reservedByte = combinedBytes[infoStartIndex + 2];

                            // Fetch the 1-byte channel type
                            int channelType = combinedBytes[infoStartIndex + 3];

                            // ADC samples start after the header
                            int payloadStartIndex = infoStartIndex + 4;

                            //Calculate the packet size based on the Number of Samples
                            int packetSize = (256 * (numberOfSamples + 1) - 1) * 4;


                            // Calculate the payload size
                            int payloadSize = packetSize - 16;

                            // Calculate the number of ADC samples (2 bytes per sample)
                            int adcSamples = payloadSize / 2;

                            // Check if we have enough data to process the full packet
                            if (packetStartIndex + packetSize > combinedBytes.Count)
                            {
                                // Store the partial data in the buffer and wait for the next DMA call
                                hsadcPartialChunkBuffer.AddRange(combinedBytes.Skip(packetStartIndex));
                                // The packet is incomplete, so it is kept whole and decoding
                                // resumes after the next read.
                                break;
                            }

                            // Create RTDataChunk
                            RTDataChunk dataChunk = new RTDataChunk(logArrivalTime, 0, adcSamples);

                            // Collect the ADC samples
                            for (int adcCnt = 0; adcCnt < adcSamples; adcCnt++)
                            {
                                int adcValueIndex = payloadStartIndex + (adcCnt * 2);
                                // Each sample is a little-endian 16-bit value.
                                ushort adcValue = (ushort)(combinedBytes[adcValueIndex] | (combinedBytes[adcValueIndex + 1] << 8));

                                // Add point to the channel or create a new one
                                if (dataChunk.ChannelInfo.ContainsKey(channelType))
                                {
                                    dataChunk.ChannelInfo[channelType].AddPoint(adcValue);
                                }
                                else
                                {
                                    // The first sample creates the channel entry; every later
                                    // sample on the same channel type is appended to it.
                                    dataChunk.AddChannel(channelType, adcValue, 0, -1);
                                }
                            }

                            // Append RTDataChunk to HSADC data store
                            FWAppObj.FWHost.RTDataManager.HsadcDataStore.Add(dataChunk);

                            // Move search index to the next packet
                            searchStartIndex = packetStartIndex + packetSize;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, $"{MethodBase.GetCurrentMethod().Name} - {e}", DebLogIdentifier.NONE);
            }
        }

        /// <summary>
        /// Clears carried-over bytes and re-arms the first-read marker search; call between
        /// captures so stale partial data is not joined to new data.
        /// </summary>
        public void ResetBuffer()
        {
            hsadcPartialChunkBuffer.Clear();
            isFirstRead = true;
            hsadcReadCnt = 0;
        }

    }

}
