/*
 * Declares a waveform signal contract. It holds metadata such as name, legends, trigger position,
 * record length, sample rate and axis Units. It also covers chunked reads that fill
 * DataChunkBuffer between ChunkStartIndex and ChunkEndIndex, an optional DisplayBuffer, and min,
 * max, high and low levels. ReadWaveform overloads take no bounds, a start and length, or a signal
 * index. Edge search methods return crossings as double positions through ref parameters.
 */
using System.Collections.Generic;

namespace AppFramworkComponents
{
    public interface ISignal
    {
        string Name { get; set; }

        List<Legends> LegendList { get; set; }

        double TriggerPosition { get; set; }

        long RecordLength { get; set; }

        double SampleRate { get; set; }

        Units Unit_AxisY { get; set; }
        
        Units Unit_AxisX { get; set; }

        long ChunkLength { get; set; }

        long ChunkStartIndex { get; set; }

        long ChunkEndIndex { get; set; }

        long SignalIndex { get; set; }

        /// <summary>
        /// Relates to the displayBufferReq flag of the two-argument Initialize.
        /// </summary>
        bool CreateDisplayBuffer { get; set; }

        double[] DataChunkBuffer { get; set; }

        double[] DisplayBuffer { get; set; }

        double MinValue { get; set; }

        double MaxValue { get; set; }

        double HighValue { get; set; }

        double LowValue { get; set; }

        /// <summary>
        /// Fills HighValue and LowValue and reports the outcome as a bool.
        /// </summary>
        bool CalculateVHighVLow();

        double GetSafeData(long index);

        double GetUnsafeData(long index);

        bool Initialize();

        /// <summary>
        /// Lets the caller request the display buffer and statistics separately, where the
        /// parameterless overload takes no choice.
        /// </summary>
        bool Initialize(bool displayBufferReq, bool calculateStatistics);

        bool ReadWaveform();

        bool ReadNextChunk();

        bool ReadWaveform(long readStartIndex, long readLength);

        bool ReadWaveform(long signalIndex);

        bool SetEdgeReference(Edge objEdge);

        /// <summary>
        /// Returns the found EdgeType and writes the edge position into nextEdge.
        /// </summary>
        EdgeType FindNextEdge(double signalIndex, EdgeType presentEdgeType, ref double nextEdge);

        /// <summary>
        /// Finds a requested count of crossings and reports how many were found through
        /// numberOfEdgesFound.
        /// </summary>
        bool FindEdgeCrossings(int reqNumberOfEdges, Edge edgeRef, ref List<EdgeData> edgeCrossing, ref int numberOfEdgesFound);

        /// <summary>
        /// Unlike its siblings, this overload takes the result list by value and reports firstEdge
        /// and edgeLength through ref.
        /// </summary>
        bool FindEdgeCrossings(int reqNumberOfEdges, long startIndex, EdgeType prevEdge, Edge edgeRef, ref EdgeType firstEdge, List<EdgeData> edgeCrossing, ref int edgeLength);

        bool FindEdgeCrossings(long lStIndex, long lSpIndex, Edge edgeRef, ref List<EdgeData> edgeCrossing);

        /// <summary>
        /// Bounds the search by dMaxIdleTime instead of a stop index.
        /// </summary>
        bool FindEdgeCrossings(long lStIndex, Edge edgeRef, ref List<EdgeData> edgeCrossing, long dMaxIdleTime);

        bool FindNextEdge(long startIndex, Edge edgeRef, ref double edgeCrossing, ref EdgeType edgeType);

        bool FindPreviousEdge(long startIndex, Edge edgeRef, ref double edgeCrossing, ref EdgeType edgeType);

        /// <summary>
        /// Forward and backward edge searches come with or without an endIndex bound.
        /// </summary>
        bool FindNextEdge(long startIndex, long endIndex, Edge edgeRef, ref double edgeCrossing, ref EdgeType edgeType);

        bool FindPreviousEdge(long startIndex, long endIndex, Edge edgeRef, ref double edgeCrossing, ref EdgeType edgeType);
    }
}
