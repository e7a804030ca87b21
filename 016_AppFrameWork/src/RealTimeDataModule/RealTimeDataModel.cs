/*
 * Two serializable records: AdcRawData pairs a byte count with a raw byte array, and ADCSlopeInfo
 * holds a count range with a gradient and offset.
 */
using System;

namespace AppFrameWork.RealTimeDataModule
{
    [Serializable]
    public class AdcRawData
    {
        public Int32 ByteCount;
        public byte[] RawByteArray;
        /// <summary>
        /// Stores the array reference as given and does not check count against values.Length, so
        /// both stay exactly as the caller supplied them.
        /// </summary>
        public AdcRawData(Int32 count, byte[] values)
        {
            ByteCount = count;
            RawByteArray = values;
        }
    }
    [Serializable]
    public class ADCSlopeInfo
    {
        public Double dMinAdcCount = 0;
        public Double dMaxAdcCount = double.MaxValue;
        public Double dGradient = 0;
        public Double dOffset = 0;

        /// <summary>
        /// Only the range is set here; dGradient and dOffset stay 0 until assigned.
        /// </summary>
        public ADCSlopeInfo(Double dMinAdcCount, Double dMaxAdcCount)
        {
            this.dMinAdcCount = dMinAdcCount;
            this.dMaxAdcCount = dMaxAdcCount;
        }
    }
}
