/*
 * EdgeData pairs a numeric value with an EdgeType. Edge holds a reference level with a hysteresis
 * band around it, where HighRef is the reference plus the hysteresis and LowRef is the reference
 * minus it. One constructor takes absolute values. The other takes percentages of a low-to-high
 * span.
 */
namespace AppFrameWork
{
    using System;

    public class EdgeData
    {
        private double m_EdgeValue;
        private EdgeType m_Type;

        public double EdgeValue
        {
            get { return m_EdgeValue; }
            set { m_EdgeValue = value; }
        }
        public EdgeType Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        /// <summary>
        /// The default is a value of 0.0 with EdgeType.NO_EDGE.
        /// </summary>
        public EdgeData()
        {
            this.m_EdgeValue = 0.0;
            this.m_Type = EdgeType.NO_EDGE;
        }

        public EdgeData(double edgeVal, EdgeType type)
        {
            this.m_EdgeValue = edgeVal;
            this.m_Type = type;
        }
    }

    public class Edge
    {
        private EdgeType m_Type;
        private double m_Reference;
        private double m_Hysterisis;
        private double m_HighRef;
        private double m_LowRef;

        public EdgeType Type
        {
            get
            {
                return this.m_Type;
            }
            set
            {
                this.m_Type = value;
            }
        }

        public double Reference
        {
            get
            {
                return this.m_Reference;
            }
            set
            {
                this.m_Reference = value;
            }
        }

        public double Hysterisis
        {
            get
            {
                return this.m_Hysterisis;
            }
            set
            {
                this.m_Hysterisis = value;
            }
        }

        /// <summary>
        /// Takes absolute values as given. For example, reference 2.5 and hysteresis 0.1 give
        /// HighRef 2.6 and LowRef 2.4.
        /// </summary>
        public Edge(double absReference, double absHysterisys, EdgeType edgeType)
        {
            this.m_Reference = absReference;
            this.m_Hysterisis = absHysterisys;
            this.m_HighRef = this.m_Reference + this.m_Hysterisis;
            this.m_LowRef = this.m_Reference - this.m_Hysterisis;
            this.m_Type = edgeType;
        }

        public Edge(double percentReference, double percentHysterisys, double high, double low, EdgeType edgeType)
        {
            // The reference sits percentReference percent of the way from low to high. For
            // example, high 5, low 0 and 50 give 2.5.
            this.m_Reference = low + (high - low) * (percentReference / 100.0);
            // Math.Abs keeps the band non-negative even when high is below low, so HighRef stays
            // at or above LowRef. For example, a span of 5 at 2 percent gives 0.1.
            this.m_Hysterisis = Math.Abs((high - low) * (percentHysterisys / 100.0));
            this.m_HighRef = this.m_Reference + this.m_Hysterisis;
            this.m_LowRef = this.m_Reference - this.m_Hysterisis;
            this.m_Type = edgeType;
        }

        /// <summary>
        /// HighRef and LowRef are stored values. Setting Reference or Hysterisis afterwards leaves
        /// them unchanged.
        /// </summary>
        public double HighRef
        {
            get
            {
                return this.m_HighRef;
            }
            set
            {
                this.m_HighRef = value;
            }
        }

        public double LowRef
        {
            get
            {
                return this.m_LowRef;
            }
            set
            {
                this.m_LowRef = value;
            }
        }
    }
}
