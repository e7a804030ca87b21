using System;
using System.Collections.Generic;

namespace AppFrameWork
{
    /// <summary>
    /// One legend entry of a signal plot.
    /// </summary>
    public class Legends
    {
    }

    /// <summary>
    /// Common part of the waveform file formats: the ISignal properties, sample access and the edge
    /// search over the samples in DataChunkBuffer. A derived format reads its file into the buffer.
    /// An edge is a crossing of the Edge's hysteresis band: rising once the signal goes above
    /// HighRef after being below LowRef, falling the other way round; its position is where the
    /// signal crosses the Reference level, interpolated between the two samples.
    /// </summary>
    public abstract class BaseSignal : ISignal
    {
        protected Edge m_EdgeRef;

        /// <summary>
        /// Set by a format when the min/max or high/low values must be worked out again from the
        /// samples it reads.
        /// </summary>
        protected bool UpdateMinMax;
        protected bool UpdateHighLow;

        public string Name { get; set; }
        public List<Legends> LegendList { get; set; } = new List<Legends>();
        public double TriggerPosition { get; set; }
        public long RecordLength { get; set; }
        public Units Unit_AxisY { get; set; }
        public Units Unit_AxisX { get; set; }
        public double SampleRate { get; set; }
        public long ChunkLength { get; set; }
        public long ChunkStartIndex { get; set; }
        public long ChunkEndIndex { get; set; }
        public long SignalIndex { get; set; }
        public bool CreateDisplayBuffer { get; set; }
        public double[] DataChunkBuffer { get; set; }
        public double[] DisplayBuffer { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public double HighValue { get; set; }
        public double LowValue { get; set; }

        public abstract bool ReadWaveform();
        public abstract bool ReadNextChunk();
        public abstract bool ReadWaveform(long readStartIndex, long readLength);
        public abstract bool ReadWaveform(long signalIndex);

        public virtual bool Initialize()
        {
            return Initialize(CreateDisplayBuffer, true);
        }

        public virtual bool Initialize(bool displayBufferReq, bool calculateStatistics)
        {
            CreateDisplayBuffer = displayBufferReq;
            if (!ReadWaveform())
                return false;
            if (displayBufferReq && DataChunkBuffer != null)
                DisplayBuffer = (double[])DataChunkBuffer.Clone();
            return !calculateStatistics || CalculateVHighVLow();
        }

        /// <summary>
        /// Min and max of the buffer; high and low are the averages of the samples in the top and
        /// bottom halves of that range.
        /// </summary>
        public virtual bool CalculateVHighVLow()
        {
            if (DataChunkBuffer == null || DataChunkBuffer.Length == 0)
                return false;
            double min = double.MaxValue, max = double.MinValue;
            foreach (double v in DataChunkBuffer) { min = Math.Min(min, v); max = Math.Max(max, v); }
            double mid = (min + max) / 2, hiSum = 0, loSum = 0;
            int hiCnt = 0, loCnt = 0;
            foreach (double v in DataChunkBuffer)
            {
                if (v >= mid) { hiSum += v; hiCnt++; } else { loSum += v; loCnt++; }
            }
            MinValue = min;
            MaxValue = max;
            HighValue = hiCnt > 0 ? hiSum / hiCnt : max;
            LowValue = loCnt > 0 ? loSum / loCnt : min;
            return true;
        }

        /// <summary>
        /// Sample at a signal index; 0 when the index is outside the loaded buffer.
        /// </summary>
        public virtual double GetSafeData(long index)
        {
            long i = index - ChunkStartIndex;
            if (DataChunkBuffer == null || i < 0 || i >= DataChunkBuffer.Length)
                return 0;
            return DataChunkBuffer[i];
        }

        public virtual double GetUnsafeData(long index)
        {
            return DataChunkBuffer[index - ChunkStartIndex];
        }

        public virtual bool SetEdgeReference(Edge objEdge)
        {
            m_EdgeRef = objEdge;
            return objEdge != null;
        }

        private long LastIndex => ChunkStartIndex + (DataChunkBuffer?.Length ?? 0) - 1;

        /// <summary>
        /// Band state of a sample: 1 above HighRef, -1 below LowRef, 0 inside the band.
        /// </summary>
        private static int Level(double v, Edge e)
        {
            return v > e.HighRef ? 1 : v < e.LowRef ? -1 : 0;
        }

        private double Crossing(long i, Edge e)
        {
            double a = GetSafeData(i - 1), b = GetSafeData(i);
            return a == b ? i : (i - 1) + (e.Reference - a) / (b - a);
        }

        /// <summary>
        /// Searches forward (step 1) or backward (step -1) from start to end for the next crossing
        /// of the band that matches the Edge's type (BOTH or NO_EDGE take either direction).
        /// </summary>
        private bool Search(long start, long end, int step, Edge e, ref double edgeCrossing, ref EdgeType edgeType)
        {
            if (e == null || DataChunkBuffer == null)
                return false;
            start = Math.Max(ChunkStartIndex, Math.Min(start, LastIndex));
            end = Math.Max(ChunkStartIndex, Math.Min(end, LastIndex));
            int state = Level(GetSafeData(start), e);
            for (long i = start + step; step > 0 ? i <= end : i >= end; i += step)
            {
                int lv = Level(GetSafeData(i), e);
                if (lv == 0 || lv == state)
                    continue;
                if (state != 0)
                {
                    EdgeType found = (lv > state) == (step > 0) ? EdgeType.RISING : EdgeType.FALLING;
                    if (e.Type == EdgeType.BOTH || e.Type == EdgeType.NO_EDGE || e.Type == found)
                    {
                        long at = step > 0 ? i : i + 1;
                        edgeType = found;
                        edgeCrossing = Crossing(at, e);
                        return true;
                    }
                }
                state = lv;
            }
            return false;
        }

        public virtual bool FindNextEdge(long startIndex, Edge edgeRef, ref double edgeCrossing, ref EdgeType edgeType)
        {
            return Search(startIndex, LastIndex, 1, edgeRef, ref edgeCrossing, ref edgeType);
        }

        public virtual bool FindNextEdge(long startIndex, long endIndex, Edge edgeRef, ref double edgeCrossing, ref EdgeType edgeType)
        {
            return Search(startIndex, endIndex, 1, edgeRef, ref edgeCrossing, ref edgeType);
        }

        public virtual bool FindPreviousEdge(long startIndex, Edge edgeRef, ref double edgeCrossing, ref EdgeType edgeType)
        {
            return Search(startIndex, ChunkStartIndex, -1, edgeRef, ref edgeCrossing, ref edgeType);
        }

        public virtual bool FindPreviousEdge(long startIndex, long endIndex, Edge edgeRef, ref double edgeCrossing, ref EdgeType edgeType)
        {
            return Search(startIndex, endIndex, -1, edgeRef, ref edgeCrossing, ref edgeType);
        }

        /// <summary>
        /// Next edge after signalIndex, using the edge reference set with SetEdgeReference; NO_EDGE
        /// when there is none.
        /// </summary>
        public virtual EdgeType FindNextEdge(double signalIndex, EdgeType presentEdgeType, ref double nextEdge)
        {
            EdgeType type = EdgeType.NO_EDGE;
            if (m_EdgeRef == null)
                return type;
            Edge e = new Edge(m_EdgeRef.Reference, m_EdgeRef.Hysterisis, EdgeType.BOTH) { HighRef = m_EdgeRef.HighRef, LowRef = m_EdgeRef.LowRef };
            return Search((long)Math.Ceiling(signalIndex), LastIndex, 1, e, ref nextEdge, ref type) ? type : EdgeType.NO_EDGE;
        }

        public virtual bool FindEdgeCrossings(long lStIndex, long lSpIndex, Edge edgeRef, ref List<EdgeData> edgeCrossing)
        {
            if (edgeCrossing == null)
                edgeCrossing = new List<EdgeData>();
            double pos = 0;
            EdgeType type = EdgeType.NO_EDGE;
            long from = lStIndex;
            while (Search(from, lSpIndex, 1, edgeRef, ref pos, ref type))
            {
                edgeCrossing.Add(new EdgeData(pos, type));
                from = (long)Math.Ceiling(pos);
            }
            return edgeCrossing.Count > 0;
        }

        /// <summary>
        /// Edges from lStIndex on, stopping at the first gap longer than dMaxIdleTime samples.
        /// </summary>
        public virtual bool FindEdgeCrossings(long lStIndex, Edge edgeRef, ref List<EdgeData> edgeCrossing, long dMaxIdleTime)
        {
            if (edgeCrossing == null)
                edgeCrossing = new List<EdgeData>();
            double pos = 0;
            EdgeType type = EdgeType.NO_EDGE;
            long from = lStIndex;
            while (Search(from, LastIndex, 1, edgeRef, ref pos, ref type))
            {
                if (edgeCrossing.Count > 0 && pos - edgeCrossing[edgeCrossing.Count - 1].EdgeValue > dMaxIdleTime)
                    break;
                edgeCrossing.Add(new EdgeData(pos, type));
                from = (long)Math.Ceiling(pos);
            }
            return edgeCrossing.Count > 0;
        }

        public virtual bool FindEdgeCrossings(int reqNumberOfEdges, Edge edgeRef, ref List<EdgeData> edgeCrossing, ref int numberOfEdgesFound)
        {
            EdgeType first = EdgeType.NO_EDGE;
            if (edgeCrossing == null)
                edgeCrossing = new List<EdgeData>();
            return FindEdgeCrossings(reqNumberOfEdges, ChunkStartIndex, EdgeType.NO_EDGE, edgeRef, ref first, edgeCrossing, ref numberOfEdgesFound);
        }

        /// <summary>
        /// Up to reqNumberOfEdges edges from startIndex; the first is skipped when it has the type
        /// of prevEdge (the edge the caller already has).
        /// </summary>
        public virtual bool FindEdgeCrossings(int reqNumberOfEdges, long startIndex, EdgeType prevEdge, Edge edgeRef, ref EdgeType firstEdge, List<EdgeData> edgeCrossing, ref int edgeLength)
        {
            double pos = 0;
            EdgeType type = EdgeType.NO_EDGE;
            long from = startIndex;
            edgeLength = 0;
            firstEdge = EdgeType.NO_EDGE;
            while (edgeLength < reqNumberOfEdges && Search(from, LastIndex, 1, edgeRef, ref pos, ref type))
            {
                from = (long)Math.Ceiling(pos);
                if (edgeLength == 0 && firstEdge == EdgeType.NO_EDGE && prevEdge != EdgeType.NO_EDGE && type == prevEdge)
                {
                    prevEdge = EdgeType.NO_EDGE;
                    continue;
                }
                if (edgeLength == 0)
                    firstEdge = type;
                edgeCrossing.Add(new EdgeData(pos, type));
                edgeLength++;
            }
            return edgeLength > 0;
        }
    }
}
