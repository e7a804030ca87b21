/*
 * Contract for a sampled waveform read in chunks. Its properties give sample rate, record length,
 * units, chunk bounds, level statistics and display buffers. Its methods read data, compute high
 * and low levels, and search for edges against an Edge reference, reporting EdgeType values or
 * EdgeData lists.
 */
using System.Collections.Generic;

namespace AppFrameWork
{ 
    public interface ISignal
    {
        #region PROPERTIES

        string Name { get; set;}

        List<Legends> LegendList { get; set;}

        double TriggerPosition { get; set; }

        long RecordLength { get; set; }

        Units Unit_AxisY { get; set; }

        Units Unit_AxisX { get; set; }

        double SampleRate { get; set; }

        long ChunkLength { get; set; }

        long ChunkStartIndex { get; set; }

        long ChunkEndIndex { get; set; }

        long SignalIndex { get; set; }

        bool CreateDisplayBuffer { get; set; }

        double[] DataChunkBuffer { get; set; }

        double[] DisplayBuffer { get; set; }

        double MinValue { get; set; }

        double MaxValue { get; set; }

        double HighValue { get; set; }

        double LowValue { get; set; }

        #endregion

        #region FUNCTIONS

        bool CalculateVHighVLow();

        /// <summary>
        /// Both accessors take a long index, the same type as RecordLength and the chunk indices.
        /// </summary>
        double GetSafeData(long index);

        double GetUnsafeData(long index);

        bool Initialize();

        bool Initialize(bool displayBufferReq, bool calculateStatistics);

        bool ReadWaveform();

        bool ReadNextChunk();

        bool ReadWaveform(long readStartIndex, long readLength);

        bool ReadWaveform(long signalIndex);

        bool SetEdgeReference(Edge objEdge);

        EdgeType FindNextEdge(double signalIndex, EdgeType presentEdgeType, ref double nextEdge);

        /// <summary>
        /// The FindEdgeCrossings overloads differ in how they bound the search: by a requested edge
        /// count, by a start and stop index, or by a maximum idle time. The results come back in a
        /// List of EdgeData.
        /// </summary>
        bool FindEdgeCrossings(int reqNumberOfEdges, Edge edgeRef, ref List<EdgeData> edgeCrossing, ref int numberOfEdgesFound);

        /// <summary>
        /// This overload takes the list without ref, so it can fill the caller's list but cannot
        /// replace it, while the ref overloads can assign a new list.
        /// </summary>
        bool FindEdgeCrossings(int reqNumberOfEdges, long startIndex, EdgeType prevEdge, Edge edgeRef, ref EdgeType firstEdge, List<EdgeData> edgeCrossing, ref int edgeLength);

        bool FindEdgeCrossings(long lStIndex, long lSpIndex, Edge edgeRef, ref List<EdgeData> edgeCrossing);

        bool FindEdgeCrossings(long lStIndex, Edge edgeRef, ref List<EdgeData> edgeCrossing, long dMaxIdleTime);

        /// <summary>
        /// The next and previous edge searches come with and without an end index. All four return
        /// bool and pass back the crossing position as a double and its EdgeType through ref.
        /// </summary>
        bool FindNextEdge(long startIndex, Edge edgeRef, ref double edgeCrossing, ref EdgeType edgeType);

        bool FindPreviousEdge(long startIndex, Edge edgeRef, ref double edgeCrossing, ref EdgeType edgeType);

        bool FindNextEdge(long startIndex, long endIndex, Edge edgeRef, ref double edgeCrossing, ref EdgeType edgeType);

        bool FindPreviousEdge(long startIndex, long endIndex, Edge edgeRef, ref double edgeCrossing, ref EdgeType edgeType);

        #endregion
    }
}
