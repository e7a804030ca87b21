/*
 * Contract for a results table built row by row, each row an ArrayList, with columns described by
 * ResultsColumnMetaData. It has file calls CreateFile, SaveLastChunk and CloseFile, and row edits
 * by index.
 */
using System.Collections;
using System.Collections.Generic;

namespace AppFrameWork
{
    public interface IResultsTable
    {
        #region PROPERTIES

        bool IsBusResult { get; set;}

        long ChunkLength { get; set;}
        
        List<ResultsColumnMetaData> ColumsMetaData { get; set; }

        string DisplayName { get; set;}

        string Name { get; set;}

        int PARTIAL_CHUNK_COUNT { get; set;}

        string RefFileName { get; set;}

        #endregion

        #region FUNCTIONS

        bool AddColumnMetaData(ResultsColumnMetaData metaData);

        bool AddRowData(ArrayList rowData);

        bool EditRowData(ArrayList rowData, int index);

        bool CloseFile();

        bool CreateFile();

        /// <summary>
        /// Maps a double signal index to a long row index, but GetTableRow takes an int. Rows above
        /// int.MaxValue can be counted by GetTotalRows but not fetched.
        /// </summary>
        long GetBusRowIndex(double signalIndex);

        ArrayList GetTableRow(int index);

        long GetTotalRows();

        bool SaveLastChunk();

        bool Interchange(int index1, int index2);

        bool RemoveAll(ArrayList rowData);

        bool RemoveRowData(ArrayList rowData, int index);

        #endregion
    }

}
