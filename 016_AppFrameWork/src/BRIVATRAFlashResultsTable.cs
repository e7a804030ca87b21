/*
 * Keeps a results table whose rows get a running index prepended and are buffered, then flushed to
 * file by the base class each time a chunk fills. After each add or edit, the attached update or
 * edit delegate is told the index of the last row. Cell colour, cell data and button clicks are
 * passed straight to their handlers when one is attached, and UnRegisterEvent detaches all five
 * handlers. Failures are logged through the host and never thrown to the caller.
 */
using System;
using System.Collections;
using System.Drawing;

namespace AppFrameWork
{
    public class BRIVATRAFlashResultsTable : ResultsTable, IResultsTable
    {
        #region Member Variables
        /// <summary>
        /// Width and Height are only stored here; nothing in this class reads them.
        /// </summary>
        private int m_Width;
        private int m_Height;

        /// <summary>
        /// Invoked with false and a row index: the new last row after AddRowData, or -1 after
        /// ClearTable.
        /// </summary>
        public DelegateUpdateFlashResult objDeleUpdateFlashResultsTable;
        public DelegateEditFlashResult objDeleEditFlashResultTbale;
        public DelegateUpdateLastRowColor EvntUpdateLastRowCellColor;
        public DelegateUpdateCellData EvntUpdateCellData;
        public DelegateButtonClick EvntButtonClick;
        #endregion
        #region PublicFunctions

        public int Width
        {
            get
            { return m_Width; }
            set
            { m_Width = value; }
        }

        public int Height
        {
            get
            { return m_Height; }
            set
            { m_Height = value; }
        }

        /// <summary>
        /// Setting the fields to null makes the optional forwarders below do nothing. AddRowData
        /// and EditRowData call their delegates without a null check, so after this those calls end
        /// in their second catch and are only logged.
        /// </summary>
        public void UnRegisterEvent()
        {
            try
            {
                objDeleUpdateFlashResultsTable = null;
                objDeleEditFlashResultTbale = null;
                EvntUpdateLastRowCellColor = null;
                EvntUpdateCellData = null;
                EvntButtonClick = null;
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "BRIVATRAFlashResultsTable : UnRegisterEvent() ->", ex);

            }
        }

        /// <summary>
        /// A missing handler means the request is dropped silently; exceptions from the handler are
        /// logged, not passed on.
        /// </summary>
        public void UpdateLastRowCellColor(int cellNumber, Color cellColor)
        {
            try
            {
                if (EvntUpdateLastRowCellColor != null)
                {
                    EvntUpdateLastRowCellColor(cellNumber, cellColor);
                }
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "BRIVATRAFlashResultsTable : UpdateLastRowCellColor() ->", ex);
            }
        }

        public void ButtonClickEvent(int cellNumber)
        {
            try
            {
                if (EvntButtonClick != null)
                {
                    EvntButtonClick(cellNumber);
                }
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "BRIVATRAFlashResultsTable : ButtonClickEvent() ->", ex);
            }
        }

        public void UpdateCellData(int rowNumber, int cellNumber, object data)
        {
            try
            {
                if (EvntUpdateCellData != null)
                {
                    EvntUpdateCellData(rowNumber, cellNumber, data);
                }
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "BRIVATRAFlashResultsTable : UpdateCellData() ->", ex);
            }
        }

        public void ClearTable()
        {
            // The base table is reset first, so the handler sees the emptied state when it is
            // called with -1.
            InitializeTable(false, 0);
            // The display is notified only when a handler is attached.
            if (objDeleUpdateFlashResultsTable != null)
            {
                objDeleUpdateFlashResultsTable(false, -1);
            }
        }

        public bool AddColumnMetaData(ResultsColumnMetaData metaData)
        {
            m_ColumsMetaData.Add(metaData);
            return true;
        }

        public bool AddRowData(ArrayList rowData)
        {
            try
            {
                // The caller's list is changed in place: the running index goes to slot 0 and
                // every caller value shifts right by one, so the third row added starts with 2.
                rowData.Insert(0, m_TotalRows);
                m_RowData.Add(rowData);
                // Rows are kept in memory only until a chunk is full; the chunk is cleared only if
                // writing it to file succeeds, otherwise the rows stay and the write is tried
                // again with the next row.
                if (m_RowData.Count >= m_ChunkLength)
                {
                    if (WriteResultIntoFile() == true)
                    {
                        m_RowData.Clear();
                    }
                    if (IsBusResult == true)
                    {
                        // After the insert, slot 2 holds the caller's second value, which must be
                        // a boxed double. If the cast fails, m_TotalRows is not incremented,
                        // although the row was already buffered.
                        m_StopIndexList.Add((double)rowData[2]);
                    }
                }
                // The count is raised after the flush check, so a row's index equals the count
                // before it was added.
                m_TotalRows += 1;
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "BRIVATRAFlashResultsTable : AddRowData() -> Internal Check1", ex);
            }
            try
            {
                if (m_TotalRows > 0)
                {
                    // Once the first row is added, m_TotalRows is 1 and the handler gets index 0.
                    objDeleUpdateFlashResultsTable(false, (int)(m_TotalRows - 1));
                }
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "AddRowData(ArrayList) -> UpdateResult ", ex);
            }
            return true;
        }

        public bool EditRowData(ArrayList rowData, int index)
        {
            try
            {
                rowData.Insert(0, index);
                // The overall index is mapped to a position in the current in-memory chunk; rows
                // already written to file cannot be edited here.
                int position = (int)(index - m_RowsInFile);
                if (position >= 0 && position < m_RowData.Count)
                {
                    m_RowData.RemoveAt(position);
                    // RemoveAt followed by Insert at the same position keeps the order of the
                    // other buffered rows.
                    m_RowData.Insert(position, rowData);
                }
                else
                {
                    m_Host.WriteToDebugLogger(DebugModeType.STATUS, "AppFramework : EditRowData() -> Target row index is not in present chunk", DebLogIdentifier.NONE);
                }
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "BRIVATRAFlashResultsTable : AddRowData() -> Internal Check1", ex);
            }
            try
            {
                if (m_TotalRows > 0)
                {
                    // The edit handler gets the index of the last row, not the index that was
                    // edited.
                    objDeleEditFlashResultTbale(false, (int)(m_TotalRows - 1));
                }
            }
            catch (Exception ex)
            {
                m_Host.WriteToDebugLogger(DebugModeType.STATUS, "AddRowData(ArrayList) -> UpdateResult ", ex);
            }
            return true;
        }
        #endregion
        #region Public Constructor
        public BRIVATRAFlashResultsTable(string name, string dispName, Host hostInstance)
        :base(name, dispName, hostInstance, false, 0)
        {
            try
            {
                // The host is assigned again after the base constructor has run, so the logging
                // calls in this class can use it.
                m_Host = hostInstance;
            }
            catch(Exception e)
            {
                m_Host.WriteToDebugLogger(DebugModeType.DEBUG, "ResultsTable() : ", e);
            }
        }
        #endregion
    }
}
