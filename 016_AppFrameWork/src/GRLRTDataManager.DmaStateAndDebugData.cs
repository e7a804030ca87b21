/*
 * Reads and writes per-controller DMA and raw-data logging state, and turns stored ADC samples
 * into a value at a given time. Each accessor looks up the RTData entry for the host's current
 * Controller_Index and falls back to a default or does nothing when that entry is missing.
 * Get_ExpectedRTChunk maps a time to a chunk in AdcDataStore and its index. GetValueAtTime then
 * needs both to interpolate between neighbouring samples, reaching into the following chunk when
 * the pair straddles a chunk boundary. DebugData pairs a timestamp with a chunk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace AppFrameWork
{
    public partial class GRLRTDataManager
    {
        #region ADC Data Members

        public delegate void ResetSnifferDelegate();

        public delegate void SaveHSADCObject(string fileName);

        public delegate void SignalUpdateDelegate(bool isEnable);

        /// <summary>
        /// Returns false when RTData is null, has no entry for the active controller index, or the
        /// lookup throws; the exception is only logged.
        /// </summary>
        public bool Get_ActiveController_PresReadRawData_LogStatus()
        {
            bool retFlag = false;
            try
            {
                if (RTData != null)
                {
                    if (RTData.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        retFlag = RTData[FWAppObj.FWHost.Controller_Index].Get_Active_PresRawData_LogStatus();
                    }
                }
            }
            catch (Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, exc.ToString(), DebLogIdentifier.NONE);
            }

            return retFlag;
        }

        /// <summary>
        /// Does nothing, without any log entry, when there is no RTData entry for the active
        /// controller.
        /// </summary>
        public void Set_ActiveController_PresReadRawData_LogStatus(bool isPresBufferPrinted)
        {
            try
            {
                if (RTData != null)
                {
                    if (RTData.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        RTData[FWAppObj.FWHost.Controller_Index].Set_Active_PresRawData_LogStatus(isPresBufferPrinted);
                    }
                }
            }
            catch (Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, exc.ToString(), DebLogIdentifier.NONE);
            }
        }


        /// <summary>
        /// Uses the same lookup as the log-status getter, so 0 is returned both for a missing
        /// controller and for a real zero count.
        /// </summary>
        public int Get_ActiveController_ReadDmaCount()
        {
            int retValue = 0;
            try
            {
                if (RTData != null)
                {
                    if (RTData.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        retValue = RTData[FWAppObj.FWHost.Controller_Index].Get_Active_ReadDMACount();
                    }
                }
            }
            catch (Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, exc.ToString(), DebLogIdentifier.NONE);
            }

            return retValue;
        }

        public void Set_ActiveController_ReadDMACount(int readDmaCnt)
        {
            try
            {
                if (RTData != null)
                {
                    if (RTData.ContainsKey(FWAppObj.FWHost.Controller_Index))
                    {
                        RTData[FWAppObj.FWHost.Controller_Index].Set_Active_ReadDMACount(readDmaCnt);
                    }
                }
            }
            catch (Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, exc.ToString(), DebLogIdentifier.NONE);
            }
        }

        /// <summary>
        /// Clears the three completion flags so decoding and LSADC reading are treated as not done.
        /// The null-conditional skips the buffer when it was never created.
        /// </summary>
        public void Reset_ADCItem()
        {
            try
            {
                IsCompleted_CC_Decode = false;
                IsCompleted_LSADC_Decode = false;
                IsCompleted_LSADC_Read = false;
                Gen2RawDataBuffer?.Clear();
            }
            catch (Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + exc, DebLogIdentifier.NONE);
            }
        }

        #endregion

        #region Decode

        /// <summary>
        /// Returns null with chunkIndex 0 when the time has not been read into the ADC store. A
        /// negative index from GetDataChunkIndex is left in chunkIndex, so callers should test the
        /// returned chunk for null rather than the index.
        /// </summary>
        public RTDataChunk Get_ExpectedRTChunk(double timeInSec, out int chunkIndex)
        {
            RTDataChunk rtDataChunk = null;
            chunkIndex = 0;

            try
            {
                long timeInTicks = GetTicksForTime(timeInSec);
                //Check if the required data is in the ADC Data Store
                if (CheckIfADCDataRead(timeInTicks) == true)
                {
                    //Get the chunk index for the required time
                    chunkIndex = GetDataChunkIndex(timeInTicks);
                    if (chunkIndex >= 0)
                    {
                        //Get the RT Chunk for the required time
                        rtDataChunk = AdcDataStore[chunkIndex];
                    }
                    else
                    {
                        FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "Unable to find the expected RT chunk index", DebLogIdentifier.NONE);
                    }
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "Unable to find the expected RT chunk in the ADC store", DebLogIdentifier.NONE);
                }
            }
            catch (Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, MethodBase.GetCurrentMethod().Name + exc, DebLogIdentifier.NONE);
            }
            return rtDataChunk;
        }

        /// <summary>
        /// chunkIndex must be the index returned alongside rtDataChunk by Get_ExpectedRTChunk,
        /// because the next chunk is read at chunkIndex + 1. Any failure, such as a time before the
        /// chunk start or no following chunk, is logged and yields 0.
        /// </summary>
        public double GetValueAtTime(RTDataChunk rtDataChunk, int chunkIndex, int channelNumber, double timeInSec, bool bwithABS = true)
        {
            double dataValue = 0;
            try
            {
                long timeInTicks = GetTicksForTime(timeInSec);

                //Check if the data for the required channel is available in the chunk
                if (rtDataChunk.ChannelInfo.ContainsKey(channelNumber))
                {
                    var dataArr = rtDataChunk.ChannelInfo[channelNumber].Data;

                    // Divides the tick offset by ticks per sample to get the sample position. For
                    // example, with 10000 ticks per 100 samples and a time 350 ticks after the
                    // chunk start, startIndex is 3 and interpolation runs between TimeStamp+300
                    // and TimeStamp+400.
                    double offsetTime = (timeInTicks - rtDataChunk.TimeStamp) / (m_TicksPer100Samples / 100);
                    int startIndex = (int)Math.Floor(offsetTime);
                    int endIndex = startIndex + 1;
                    long startTimeInTicks = rtDataChunk.TimeStamp + (m_TicksPer100Samples / 100) * startIndex;
                    long endTimeInTicks = rtDataChunk.TimeStamp + (m_TicksPer100Samples / 100) * endIndex;

                    double startValue = 0;
                    //there are two cases for which the start vale or the end value is expected from the different chunk
                    //1. When the required time is available(at the end of the data packet) and we don't have any test data at that index
                    //2. When the required time is in between and the packet is not sending the data at the required timestamp

                    if (startIndex < dataArr.Count)
                    {
                        startValue = dataArr[startIndex];
                    }
                    else
                    {
                        // A start index past the end of the data clamps to the last sample of this
                        // chunk.
                        startValue = dataArr[dataArr.Count - 1];
                    }

                    double endValue = 0;
                    if (endIndex >= dataArr.Count)
                    {
                        // The overflow past this chunk becomes an index into the next one. With
                        // 100 samples and endIndex 100, the end value is sample 0 of chunk
                        // chunkIndex + 1.
                        int dataIndex = endIndex - dataArr.Count;
                        if (dataIndex < 0 || dataIndex > dataArr.Count)
                        {
                            dataIndex = dataArr.Count - 1;
                        }
                        var nextDataChunk = AdcDataStore[chunkIndex + 1];
                        endValue = nextDataChunk.ChannelInfo[channelNumber].Data[dataIndex];
                    }
                    else
                    {
                        endValue = dataArr[endIndex];
                    }

                    // The interpolated value is truncated to an integer raw ADC count before the
                    // channel-specific 12-bit decode. bwithABS is passed straight through.
                    int adcValue = (int)GetInterpolatedValue(timeInTicks, startTimeInTicks, endTimeInTicks, startValue, endValue);
                    dataValue = Decode12BitADCValue(channelNumber, adcValue, bwithABS);
                }
                else
                {
                    FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.STATUS, "Required Channel data not found, channel number : " + channelNumber, DebLogIdentifier.NONE);
                }
            }
            catch (Exception exc)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.ERROR, MethodBase.GetCurrentMethod().Name + exc, DebLogIdentifier.NONE);
            }
            return dataValue;
        }

        #endregion

        /// <summary>
        /// Static, so one value is shared by all manager instances.
        /// </summary>
        public static double CableComponsation = 0;

        private static double m_ClkTickTimeSec = 10e-9; //10ns 100MHz ADC Clock
    }


    [Serializable]
    public class DebugData
    {
        public DebugData(long timeStamp, RTDataChunk dataChunk)
        {
            m_TimeStamp = timeStamp;
            m_DataChunk = dataChunk;
        }

        public long m_TimeStamp;
        public RTDataChunk m_DataChunk;
        public RealTimeDataModule.CClinePktData m_CCLinePkt = null;
        /// <summary>
        /// Static, so one list is shared by every DebugData instance rather than held per object.
        /// As a static field it is not part of an instance's serialized state.
        /// </summary>
        public static List<List<byte>> m_RawData = new List<List<byte>>();
    }
}
