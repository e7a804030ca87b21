using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace AppFrameWork
{
    /// <summary>
    /// A results table kept by ResultsKeeper. Rows are held in memory in chunks of ChunkLength
    /// rows (0 = no limit); a full chunk is appended to the table's file (one JSON row per line)
    /// and cleared. Column 0 of each stored row is its row number.
    /// </summary>
    public class ResultsTable : IResultsTable
    {
        protected Host m_Host;
        protected List<ArrayList> m_RowData = new List<ArrayList>();
        protected long m_TotalRows;
        protected long m_ChunkLength;
        protected long m_RowsInFile;
        protected List<double> m_StopIndexList = new List<double>();
        protected List<ResultsColumnMetaData> m_ColumsMetaData = new List<ResultsColumnMetaData>();

        public bool IsBusResult { get; set; }
        public long ChunkLength { get => m_ChunkLength; set => m_ChunkLength = value; }
        public List<ResultsColumnMetaData> ColumsMetaData { get => m_ColumsMetaData; set => m_ColumsMetaData = value; }
        public string DisplayName { get; set; }
        public string Name { get; set; }
        public int PARTIAL_CHUNK_COUNT { get; set; }
        public string RefFileName { get; set; }

        public ResultsTable(string name, string displayName, Host host, bool isBusResult, long chunkLength)
        {
            Name = name;
            DisplayName = displayName;
            m_Host = host;
            IsBusResult = isBusResult;
            m_ChunkLength = chunkLength;
            RefFileName = Path.Combine(host?.AppDataFolder ?? "", "Temp", name + ".res");
        }

        public bool AddColumnMetaData(ResultsColumnMetaData metaData)
        {
            m_ColumsMetaData.Add(metaData);
            return true;
        }

        public bool AddRowData(ArrayList rowData)
        {
            rowData.Insert(0, m_TotalRows);
            m_RowData.Add(rowData);
            if (m_RowData.Count == m_ChunkLength && WriteResultIntoFile())
                m_RowData.Clear();
            m_TotalRows += 1;
            return true;
        }

        public bool EditRowData(ArrayList rowData, int index)
        {
            long i = index - m_RowsInFile;
            if (i < 0 || i >= m_RowData.Count)
                return false;
            rowData.Insert(0, index);
            m_RowData[(int)i] = rowData;
            return true;
        }

        public bool CreateFile()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(RefFileName)));
            File.WriteAllText(RefFileName, "");
            m_RowsInFile = 0;
            return true;
        }

        public bool CloseFile()
        {
            return true;
        }

        /// <summary>
        /// Appends the rows held in memory to the table file.
        /// </summary>
        protected bool WriteResultIntoFile()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(RefFileName)));
                using (StreamWriter sw = File.AppendText(RefFileName))
                {
                    foreach (ArrayList row in m_RowData)
                        sw.WriteLine(JsonConvert.SerializeObject(row));
                }
                m_RowsInFile += m_RowData.Count;
                return true;
            }
            catch (Exception ex)
            {
                m_Host?.WriteToDebugLogger(DebugModeType.STATUS, "ResultsTable : WriteResultIntoFile() -> ", ex);
                return false;
            }
        }

        public bool SaveLastChunk()
        {
            if (m_RowData.Count == 0 || m_ChunkLength == 0)
                return true;
            PARTIAL_CHUNK_COUNT = m_RowData.Count;
            bool ok = WriteResultIntoFile();
            if (ok)
                m_RowData.Clear();
            return ok;
        }

        /// <summary>
        /// Row whose stop index (column 2 of bus rows) is the first at or after the signal index;
        /// -1 when there is none.
        /// </summary>
        public long GetBusRowIndex(double signalIndex)
        {
            for (int i = 0; i < m_StopIndexList.Count; i++)
                if (m_StopIndexList[i] >= signalIndex)
                    return i;
            return -1;
        }

        public ArrayList GetTableRow(int index)
        {
            if (index < 0 || index >= m_TotalRows)
                return null;
            if (index >= m_RowsInFile)
                return m_RowData[(int)(index - m_RowsInFile)];
            int n = 0;
            foreach (string line in File.ReadLines(RefFileName))
            {
                if (n++ == index)
                    return JsonConvert.DeserializeObject<ArrayList>(line);
            }
            return null;
        }

        public long GetTotalRows()
        {
            return m_TotalRows;
        }

        public bool Interchange(int index1, int index2)
        {
            long a = index1 - m_RowsInFile, b = index2 - m_RowsInFile;
            if (a < 0 || b < 0 || a >= m_RowData.Count || b >= m_RowData.Count)
                return false;
            ArrayList tmp = m_RowData[(int)a];
            m_RowData[(int)a] = m_RowData[(int)b];
            m_RowData[(int)b] = tmp;
            return true;
        }

        /// <summary>
        /// Empties the table (rows, stop indexes and its file) and sets its bus flag and chunk length.
        /// </summary>
        protected void InitializeTable(bool isBusResult, long chunkLength)
        {
            RemoveAll(null);
            IsBusResult = isBusResult;
            m_ChunkLength = chunkLength;
        }

        public bool RemoveAll(ArrayList rowData)
        {
            m_RowData.Clear();
            m_StopIndexList.Clear();
            m_TotalRows = 0;
            m_RowsInFile = 0;
            if (File.Exists(RefFileName))
                File.Delete(RefFileName);
            return true;
        }

        public bool RemoveRowData(ArrayList rowData, int index)
        {
            long i = index - m_RowsInFile;
            if (i < 0 || i >= m_RowData.Count)
                return false;
            m_RowData.RemoveAt((int)i);
            m_TotalRows -= 1;
            return true;
        }
    }
}
