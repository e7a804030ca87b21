/*
 * Holds real-time measurement data in two forms. RTDataViewModel keeps processed chunks, packet
 * lists, raw-byte buffers and a few status values behind get/set pairs. RTSignalStore keeps
 * incoming raw ADC and CC-line data in thread-safe queues selected by signal type. Each accessor
 * wraps its work in try/catch and sends any exception to the host's debug logger instead of
 * throwing. The two reset methods differ: ResetRTData empties lists in place, while
 * ResetAdcRawData swaps in new queues, which matters to any caller that has kept a reference.
 */
using AppFrameWork.RealTimeDataModule;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace AppFrameWork.RTDataModel
{
    /// <summary>
    /// Getters hand out the live lists and chunks rather than copies, so a caller that adds to a
    /// returned list is writing into this model's own store.
    /// </summary>
    public class RTDataViewModel
    {
        public List<RTDataChunk> AdcDataStore;
        public RTDataChunk CurrentADCChunk;
        public List<CClinePktData> CCLinePktStore;
        public RTDataChunk HsadcData;
        public List<RTDataChunk> QdDataStore;
        public List<RTDataChunk> HsadcDataStore;
        /// <summary>
        /// Gen2_RawData_Store and PrevRead_RawBuffer grow through their Add_ methods and are
        /// emptied by ResetRTData. The two printed flags and Read_DMA_Cnt each have their own
        /// get/set pair.
        /// </summary>
        public List<Byte> Gen2_RawData_Store;
        public List<Byte> PrevRead_RawBuffer;
        public bool IsPrevBufferPrinted;
        public bool IsPresBufferPrinted;
        public Int32 Read_DMA_Cnt;
        /// <summary>
        /// Starts every list empty and both single chunks as RTDataChunk(0, 4000, 0), the same
        /// values ResetRTData uses, so a new model and a reset one look alike.
        /// </summary>
        public RTDataViewModel()
        {
            AdcDataStore = new List<RTDataChunk>();
            CurrentADCChunk = new RTDataChunk(0, 4000, 0);
            CCLinePktStore = new List<CClinePktData>();
            HsadcData = new RTDataChunk(0, 4000, 0);
            QdDataStore = new List<RTDataChunk>();
            HsadcDataStore = new List<RTDataChunk>();
            Gen2_RawData_Store = new List<Byte>();
            PrevRead_RawBuffer = new List<Byte>();
            IsPrevBufferPrinted = false;
            IsPresBufferPrinted = false;
            Read_DMA_Cnt = 0;
        }
        public List<RTDataChunk> GetActive_AdcDataStore()
        {
            // Starts as null, so the method returns null when SetActive_AdcDataStore has stored
            // null in the field.
            List<RTDataChunk> rTDataChunks = null;
            try
            {
                if (AdcDataStore != null)
                {
                    rTDataChunks = AdcDataStore;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
            return rTDataChunks;
        }
        /// <summary>
        /// Replaces the reference without copying items, so later changes the caller makes to
        /// adcDatas show up here. Passing null makes the getter return null and makes ResetRTData
        /// skip this list.
        /// </summary>
        public void SetActive_AdcDataStore(List<RTDataChunk> adcDatas)
        {
            try
            {
                AdcDataStore = adcDatas;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
        }
        /// <summary>
        /// Clears lists in place, so references fetched earlier through the getters see them empty
        /// afterwards. The two chunks are replaced with new objects instead, so a previously
        /// fetched chunk keeps its old contents.
        /// </summary>
        public void ResetRTData()
        {
            try
            {
                // The null-conditional calls let the reset go on past a field a setter has set to
                // null. A plain call would throw there, and the catch would skip every remaining
                // step.
                AdcDataStore?.Clear();
                CurrentADCChunk = new RTDataChunk(0, 4000, 0);
                CCLinePktStore?.Clear();
                HsadcData = new RTDataChunk(0, 4000, 0);
                QdDataStore?.Clear();
                HsadcDataStore?.Clear();
                Gen2_RawData_Store?.Clear();
                PrevRead_RawBuffer?.Clear();
                IsPrevBufferPrinted = false;
                IsPresBufferPrinted = false;
                Read_DMA_Cnt = 0;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
        }

        #region Asynchronous
        /// <summary>
        /// Same pattern as GetActive_AdcDataStore: returns the live CC-line packet list, or null if
        /// it was set to null.
        /// </summary>
        public List<CClinePktData> GetActive_CCPktStore()
        {
            List<CClinePktData> ccLinePackets = null;
            try
            {
                if (CCLinePktStore != null)
                {
                    ccLinePackets = CCLinePktStore;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
            return ccLinePackets;
        }
        public void SetActive_CCPktStore(List<CClinePktData> ccPkts)
        {
            try
            {
                // Stores the caller's list itself; ResetRTData will later clear that same list in
                // place.
                CCLinePktStore = ccPkts;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
        }

        #endregion
        #region Synchronous

        public RTDataChunk GetActive_LsadcData()
        {
            RTDataChunk rTDataChunk = null;
            try
            {
                // Returns the CurrentADCChunk reference, which is null only if SetActive_LsadcData
                // stored null.
                rTDataChunk = this.CurrentADCChunk;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
            return rTDataChunk;
        }
        public void SetActive_LsadcData(RTDataChunk adcData)
        {
            try
            {
                CurrentADCChunk = adcData;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
        }

        public RTDataChunk GetActive_HsadcData()
        {
            RTDataChunk rTDataChunk = null;
            try
            {
                rTDataChunk = this.HsadcData;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
            return rTDataChunk;
        }
        /// <summary>
        /// Writes HsadcData, the field GetActive_HsadcData reads back.
        /// </summary>
        public void SetActive_HssdcData(RTDataChunk adcData)
        {
            try
            {
                HsadcData = adcData;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
        }
        public List<RTDataChunk> GetActive_QdDataStore()
        {
            List<RTDataChunk> rTDataChunks = null;
            try
            {
                // Returns the live QD chunk list, or null when SetActive_QdDataStore stored null.
                if (QdDataStore != null)
                {
                    rTDataChunks = QdDataStore;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
            return rTDataChunks;
        }
        public void SetActive_QdDataStore(List<RTDataChunk> qdDatas)
        {
            try
            {
                QdDataStore = qdDatas;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
        }
        public List<RTDataChunk> GetActive_HsadcDataStore()
        {
            List<RTDataChunk> rTDataChunks = null;
            try
            {
                if (HsadcDataStore != null)
                {
                    rTDataChunks = HsadcDataStore;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
            return rTDataChunks;
        }
        /// <summary>
        /// Replaces HsadcDataStore despite the parameter's name; GetActive_HsadcDataStore returns
        /// this same list.
        /// </summary>
        public void SetActive_hsadcDataStore(List<RTDataChunk> qdDatas)
        {
            try
            {
                HsadcDataStore = qdDatas;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
        }
        //Gen2_RawData_Store
        public List<byte> Get_Active_Gen2RawData()
        {
            List<byte> lstGen2RawData = null;
            try
            {
                if (Gen2_RawData_Store != null)
                {
                    lstGen2RawData = Gen2_RawData_Store;
                }
            }
            catch (Exception ex)
            {
                // Logs the method name followed by the exception text, unlike the earlier
                // accessors, which log ex.ToString() alone.
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return lstGen2RawData;
        }
        /// <summary>
        /// Appends to the existing buffer rather than replacing it: a store holding 3 bytes plus a
        /// 5-byte rawData gives 8. If the store is null, nothing is added. A null rawData makes
        /// AddRange throw ArgumentNullException, which is logged and leaves the store unchanged.
        /// </summary>
        public void Add_Gen2RawData_To_ActiveController(List<byte> rawData)
        {
            try
            {
                if (Gen2_RawData_Store != null)
                {
                    Gen2_RawData_Store.AddRange(rawData);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
        }
        /// <summary>
        /// Swaps in the caller's list, so later calls to Add_Gen2RawData_To_ActiveController append
        /// to that list.
        /// </summary>
        public void Set_Gen2RawData_To_ActiveController(List<byte> rawData)
        {
            try
            {
                Gen2_RawData_Store = rawData;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
        }
        //Prev_read_RawBuffer
        public List<byte> Get_Active_PrevReadRawData()
        {
            List<byte> lstRawData = null;
            try
            {
                if (PrevRead_RawBuffer != null)
                {
                    lstRawData = PrevRead_RawBuffer;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return lstRawData;
        }
        /// <summary>
        /// Mirrors Add_Gen2RawData_To_ActiveController for PrevRead_RawBuffer: it appends, does
        /// nothing when the buffer is null, and logs a null rawData.
        /// </summary>
        public void Add_PrevReadRawData_To_ActiveController(List<byte> rawData)
        {
            try
            {
                if (PrevRead_RawBuffer != null)
                {
                    PrevRead_RawBuffer.AddRange(rawData);
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
        }
        /// <summary>
        /// After this call, ResetRTData clears the caller's list in place, because the field now
        /// refers to it.
        /// </summary>
        public void Set_PrevReadRawData_To_ActiveController(List<byte> rawData)
        {
            try
            {
                PrevRead_RawBuffer = rawData;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
        }
        //IsPrevBufferPrinted
        public bool Get_Active_PrevRawData_LogStatus()
        {
            bool isPrevBufffered = false;
            try
            {
                isPrevBufffered = IsPrevBufferPrinted;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return isPrevBufffered;
        }
        /// <summary>
        /// The default argument makes a call with no arguments clear the flag, matching what
        /// ResetRTData does.
        /// </summary>
        public void Set_Active_PrevRawData_LogStatus(bool isPrevRawDataPrinted = false)
        {
            try
            {
                IsPrevBufferPrinted = isPrevRawDataPrinted;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
        }
        //IsPresBufferPrinted
        public bool Get_Active_PresRawData_LogStatus()
        {
            bool isPresbufffered = false;
            try
            {
                isPresbufffered = IsPresBufferPrinted;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return isPresbufffered;
        }
        /// <summary>
        /// As with the previous-buffer flag, a call with no arguments resets IsPresBufferPrinted to
        /// false.
        /// </summary>
        public void Set_Active_PresRawData_LogStatus(bool isPresRawDataPrinted = false)
        {
            try
            {
                IsPresBufferPrinted = isPresRawDataPrinted;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
        }
        //Read_DMA_Cnt
        public int Get_Active_ReadDMACount()
        {
            int iReadDmaCount = 0;
            try
            {
                iReadDmaCount = Read_DMA_Cnt;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
            return iReadDmaCount;
        }
        /// <summary>
        /// A call with no arguments sets the count back to 0, the same value the constructor and
        /// ResetRTData use.
        /// </summary>
        public void Set_Active_ReadDMACount(int readDmaCnt = 0)
        {
            try
            {
                Read_DMA_Cnt = readDmaCnt;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, System.Reflection.MethodBase.GetCurrentMethod().Name + ex, DebLogIdentifier.NONE);
            }
        }
        #endregion
    }
    /// <summary>
    /// Collects raw data as it arrives: one ConcurrentQueue per handled RTSignalType, plus one for
    /// CC-line packets. ConcurrentQueue allows one thread to enqueue while another dequeues without
    /// extra locking.
    /// </summary>
    public class RTSignalStore
    {
        public RTSignalStore()
        {
            m_QDRawDataCollection = new ConcurrentQueue<AdcRawData>();
            m_ADCRawDataCollection = new ConcurrentQueue<AdcRawData>();
            m_HSADCRawDataCollection = new ConcurrentQueue<AdcRawData>();
            m_CCLinePackets = new ConcurrentQueue<CClinePktData>();
        }
        public ConcurrentQueue<AdcRawData> m_QDRawDataCollection;
        public ConcurrentQueue<AdcRawData> m_ADCRawDataCollection;
        public ConcurrentQueue<AdcRawData> m_HSADCRawDataCollection;

        public ConcurrentQueue<CClinePktData> m_CCLinePackets;
        #region Asynchronous data
        /// <summary>
        /// Maps QD, LSADC and HSADC to their queues. Any other RTSignalType value falls through the
        /// switch and returns null, so callers must check the result.
        /// </summary>
        public ConcurrentQueue<AdcRawData> GetActiveADCRawData(RTSignalType signalType)
        {
            ConcurrentQueue<AdcRawData> adcDatas = null;
            try
            {
                switch (signalType)
                {
                    case RTSignalType.QD:
                        adcDatas = m_QDRawDataCollection;
                        break;
                    case RTSignalType.LSADC:
                        adcDatas = m_ADCRawDataCollection;
                        break;
                    case RTSignalType.HSADC:
                        adcDatas = m_HSADCRawDataCollection;
                        break;
                };
            }
            catch(Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
            return adcDatas;
        }
        public ConcurrentQueue<CClinePktData> GetActiveCCPktData()
        {
            ConcurrentQueue<CClinePktData> ccPktDatas = null;
            try
            {
                ccPktDatas = m_CCLinePackets;
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
            return ccPktDatas;
        }
        /// <summary>
        /// Uses the same mapping as GetActiveADCRawData. An unmatched signal type drops rawData
        /// without logging, and ?. skips a queue that is null.
        /// </summary>
        public void SetActiveADCRawData(RTSignalType signalType, AdcRawData rawData)
        {
            try
            {
                switch (signalType)
                {
                    case RTSignalType.QD:
                        m_QDRawDataCollection?.Enqueue(rawData);
                        break;
                    case RTSignalType.LSADC:
                        m_ADCRawDataCollection?.Enqueue(rawData);
                        break;
                    case RTSignalType.HSADC:
                        m_HSADCRawDataCollection?.Enqueue(rawData);
                        break;
                };
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
        }
        /// <summary>
        /// Enqueues onto m_CCLinePackets, the queue GetActiveCCPktData returns.
        /// </summary>
        public void SetActiveCCRawData(CClinePktData ccRawData)
        {
            try
            {
                m_CCLinePackets?.Enqueue(ccRawData);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
        }
        /// <summary>
        /// Replaces each queue with a new instance rather than draining it. A consumer still
        /// holding a queue from GetActiveADCRawData or GetActiveCCPktData keeps reading the old one
        /// and never sees data enqueued after the reset. Such a consumer must fetch the queue
        /// again.
        /// </summary>
        public void ResetAdcRawData()
        {
            try
            {
                m_QDRawDataCollection = new ConcurrentQueue<AdcRawData>();
                m_ADCRawDataCollection = new ConcurrentQueue<AdcRawData>();
                m_HSADCRawDataCollection = new ConcurrentQueue<AdcRawData>();
                m_CCLinePackets = new ConcurrentQueue<CClinePktData>();
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, ex.ToString(), DebLogIdentifier.NONE);
            }
        }
        #endregion
    }
}
