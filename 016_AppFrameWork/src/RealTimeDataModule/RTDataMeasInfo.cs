/*
 * RTDataMeasInfo keeps minimum, maximum and average voltage plus a list of edges that grows
 * through AddEdge. LSADC_DMARead holds one channel's DMA read as converted values and raw ADC
 * codes, with summary statistics and a timestamp. Neither class computes its statistics; callers
 * set them.
 */
using System.Collections.Generic;

namespace AppFrameWork.RealTimeDataModule
{
    public class RTDataMeasInfo
    {
        #region Members
        private double m_dVoltMin = 0;
        private double m_dVoltMax = 0;
        private double m_dVoltAvg = 0;

        private List<EdgeData> m_EdgeList = null;
        #endregion //Members

        /// <summary>
        /// There is no setter, but the live list is returned, so callers can change it directly.
        /// </summary>
        public List<EdgeData> EdgeList
        {
            get { return m_EdgeList; }
        }
        public double VoltMin
        {
            get { return m_dVoltMin; }
            set { m_dVoltMin = value; }
        }
        public double VoltMax
        {
            get { return m_dVoltMax; }
            set { m_dVoltMax = value; }
        }
        public double VoltAvg
        {
            get { return m_dVoltAvg; }
            set { m_dVoltAvg = value; }
        }

        #region Contructor
        public RTDataMeasInfo()
        {
            m_EdgeList = new List<EdgeData>();
            m_dVoltMin = 0;
            m_dVoltMax = 0;
            m_dVoltAvg = 0;
        }
        #endregion //Contructor

        #region Public Methods
        /// <summary>
        /// No null or duplicate check; edges stay in insertion order.
        /// </summary>
        public void AddEdge(EdgeData edge)
        {
            m_EdgeList.Add(edge);
        }
        #endregion //Public Methods
    }

    public class LSADC_DMARead
    {
        public LSADC_Channel Channel;
        public List<double> DMAConvertedVal;
        public List<uint> DMAADC;

        public double MinConvertedValue;
        public double MaxConvertedValue;
        public double AvgConvertedValue;

        /// <summary>
        /// These are ushort, 0 to 65535, while DMAADC and AvgADC are uint.
        /// </summary>
        public ushort MinADC;
        public ushort MaxADC;

        public uint AvgADC;

        public double TimeStamp;


        /// <summary>
        /// Constructor to initialize all the required members
        /// </summary>
        public LSADC_DMARead()
        {
            // Only the two lists and Channel are set here; the numeric fields start at 0.
            DMAConvertedVal = new List<double>();
            DMAADC = new List<uint>();
            Channel = LSADC_Channel.NONE;
        }
    }

}
