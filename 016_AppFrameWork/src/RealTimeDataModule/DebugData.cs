/*
 * Pairs a timestamp with either a data chunk or a CC line packet. Each constructor sets one of
 * these and leaves the other null.
 */
using System;
using System.Collections.Generic;


namespace AppFrameWork.RealTimeDataModule
{
    [Serializable]
    public class DebugData
    {
        /// <summary>
        /// Static, so one list is shared by every instance.
        /// </summary>
        public static List<List<byte>> m_RawData = new List<List<byte>>();

        public long m_TimeStamp;
        public RTDataChunk m_DataChunk;
        public CClinePktData m_CCLinePkt;

        public DebugData(long timeStamp, RTDataChunk dataChunk)
        {
            m_TimeStamp = timeStamp;
            m_DataChunk = dataChunk;
        }

        public DebugData(long timeStamp, CClinePktData ccLinePkt)
        {
            m_TimeStamp = timeStamp;
            m_CCLinePkt = ccLinePkt;
        }
    }
}
