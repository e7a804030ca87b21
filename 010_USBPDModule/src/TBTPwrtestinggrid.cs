/*
 * Shows a single editable grid of power-load test rows, each holding a PDO, its load, the Vbus and
 * Vconn readings and two results. The constructor builds the designer layout first, then styles
 * the grid, then adds eleven columns; column order fixes the cell indices that the row and cell
 * methods use. Rows are appended as text cells, and single cells are later read or rewritten by
 * row and column index. Each grid step catches its own exceptions and logs them through
 * FWAppObj.FWHost, so a failure leaves the grid partly built rather than stopping the caller. The
 * two public flags are state for code outside this control.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime;
using System.Windows.Forms;
using DevComponents.DotNetBar.SuperGrid;
using AppFrameWork;

namespace USB_PDModule
{
    //C2 Loading or TBT Tesitng 
    public class TBTPwrtestinggrid : UserControl
    {
        /// <summary>
        /// The only child control; every grid method reaches the SuperGrid through its BRIVATRAGrid
        /// property, and it stays null until InitializeComponent runs.
        /// </summary>
        private AppFrameWork.BRIVATRASuperGrid brivatraSprGridSetPDO;
        public bool isExeCompleted = false;
        public bool IstestStart = false;
        private System.ComponentModel.IContainer components = null;

        public TBTPwrtestinggrid()
        {
           
            try
            {
                // InitializeComponent must come first because the next two calls use the grid it
                // creates; if it fails, their NullReferenceException is swallowed by the empty
                // catch and a blank control remains.
                InitializeComponent();
                BRIVATRAInitGrid();
                BRIVATRAAddGridColumns();
                IstestStart = false;
            }
            catch (Exception)
            {
            }
        }

        #region :: Event Handler

        private void btnGetCapabilities_Click(object sender, EventArgs e)
        {
            try
            {
                   
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugConsole, "TBTPwrtesting-> btnGetCapabilities_Click()" + ex);
            }
            // Invoke runs the cursor reset on the UI thread and sits outside the try, so it runs
            // even after a logged exception; it needs the control's handle to exist.
            this.Invoke(new Action(() => this.Cursor = Cursors.Default));
        }

        #endregion

        #region :: UI Building

        //UI Building: Setup the Grd Layout
        private void BRIVATRAInitGrid()
        {
            try
            {
                // Cells use 9.75 pt Arial, slightly larger than the 9 pt font set on the grid
                // container in InitializeComponent.
                brivatraSprGridSetPDO.BRIVATRAGrid.DefaultVisualStyles.CellStyles.Default.Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
                // With auto-generation off, only the eleven columns added by BRIVATRAAddGridColumns
                // appear.
                brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.AutoGenerateColumns = false;
                brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.InitialSelection = RelativeSelection.None;
                // Header clicks do nothing, so clicking a header does not reorder rows and indices
                // stay stable.
                brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.ColumnHeaderClickBehavior = ColumnHeaderClickBehavior.None;
                brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.AllowEdit = true;


                brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.UseAlternateRowStyle = true;
                brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.ShowRowHeaders = false;
                brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.ColumnHeader.RowHeight = 25;
                brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.MultiSelect = true;
                brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.SelectionGranularity = SelectionGranularity.Row;
                brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.AllowRowResize = true;
                // In Fill mode the FillWeight values share the width: the weights sum to
                // 3+7+10+7+7+6×10 = 94, so SN gets about 3/94, roughly 3%, and each weight-10
                // column about 11%.
                brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.ColumnAutoSizeMode = DevComponents.DotNetBar.SuperGrid.ColumnAutoSizeMode.Fill;
                // Clearing rows makes the grid start empty before any test row is appended.
                brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.Rows.Clear();            
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugConsole, "USB-PD_Module->PowerLoadTesting:InitGrid-> " + ex);
            }
        }

        public void BRIVATRAUpdateGridCellValue(string str, int iRowInd, int iColInd)
        {
            try
            {
                // Only the upper row bound is checked; a too-large row index silently drops the
                // value, while a negative row or bad column index throws and is logged.
                if (iRowInd < brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.Rows.Count)
                {
                    ((GridRow)brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.Rows[iRowInd]).Cells[iColInd].Value = str;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugConsole, "TBTPwrtesting->:UpdateGridCellValue-> " + ex);
            }
        }

        /// <summary>
        /// Returns null when the row index is past the end, or when any exception occurs, including
        /// a cell whose Value is null.
        /// </summary>
        public string GetBRIVATRAGridCellvalue(int iRowInd, int iColInd)
        {
            string strGetValue = null;
            try
            {
                if (iRowInd < brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.Rows.Count)
                {
                    string strtemp = "";
                    GridRow gdRow = (GridRow)brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.Rows[iRowInd];
                    strtemp = gdRow.Cells[iColInd].Value.ToString();
                    strGetValue = strtemp;
                }
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugConsole, "TBTPwrtesting->:GetGridCellvalue-> " + ex);
            }

            return strGetValue;
        }

        /// <summary>
        /// The column name equals its header text, so names such as "Port:" keep the colon.
        /// </summary>
        private DevComponents.DotNetBar.SuperGrid.GridColumn GetBRIVATRAGridColumn(string strCol, int iColWidth)
        {
            DevComponents.DotNetBar.SuperGrid.GridColumn cl = new DevComponents.DotNetBar.SuperGrid.GridColumn();
            try
            {
                cl.ToolTip = strCol;
                cl.HeaderText = strCol;
                // FillWeight is a relative share used by the Fill auto-size mode, not a width in
                // pixels.
                cl.FillWeight = iColWidth;
                cl.Name = strCol;
                cl.Visible = true;
                // Together with AllowEdit on the primary grid, this lets the user edit every cell.
                cl.ReadOnly = false;
                cl.CellStyles.Default.Alignment = DevComponents.DotNetBar.SuperGrid.Style.Alignment.MiddleLeft;

            }

            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugConsole, "USB-PD_Module->PowerLoadTesting : GetGridColumn() -> ", ex);
            }
            return cl;
        }

        //Create GridColumn
        private void BRIVATRAAddGridColumns()
        {
            try
            {
                // Add order fixes the column indices 0 to 10 that the cell read and write methods
                // rely on.
                brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.Columns.Add(GetBRIVATRAGridColumn("SN", 3));
                brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.Columns.Add(GetBRIVATRAGridColumn("Port:", 7));
                brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.Columns.Add(GetBRIVATRAGridColumn("PDO#", 10));
                brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.Columns.Add(GetBRIVATRAGridColumn("PDO(V)", 7));
                brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.Columns.Add(GetBRIVATRAGridColumn("Load(A)", 7));
                brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.Columns.Add(GetBRIVATRAGridColumn("Vbus(V)", 10));
                brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.Columns.Add(GetBRIVATRAGridColumn("Vbus(A)", 10));
                brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.Columns.Add(GetBRIVATRAGridColumn("Vconn(V)", 10));
                brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.Columns.Add(GetBRIVATRAGridColumn("Vconn(A)", 10));
                brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.Columns.Add(GetBRIVATRAGridColumn("Result(Vbus)", 10));
                brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.Columns.Add(GetBRIVATRAGridColumn("Result(Vconn)", 10));
        
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugConsole, "USB-PD_Module->PowerLoadTesting : AddGridColumns() -> ", ex);
            }
        }

        private void BRIVATRAAddRow(ArrayList list)
        {
            try
            {
                GridRow gdRow = new GridRow();
                // One cell per list item, in list order; nothing checks that the count matches the
                // eleven columns.
                for (int i = 0; i < list.Count; i++)
                {
                    gdRow.Cells.Add(new GridCell(list[i]));
                }
                // The row is added only once all its cells are built, so a failure while building
                // cells adds nothing.
                brivatraSprGridSetPDO.BRIVATRAGrid.PrimaryGrid.Rows.Add(gdRow);
            }
            catch (Exception ex)
            {
                FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DebugConsole, "USB-PD_Module->PowerLoadTesting:AddRow-> " + ex);
            }
        }
        /// <summary>
        /// This always appends a new row and never edits an existing one. Its values must follow
        /// the column order of BRIVATRAAddGridColumns: 0 SN, 1 Port, 2 PDO#, 3 PDO(V), 4 Load(A), 5
        /// to 8 Vbus and Vconn readings, 9 and 10 results.
        /// </summary>
        private void BRIVATRAUpdateRow(int index, int iPort, string PDOdesc, double Voltage, double current)
        {
            //ArrayList -->this is a dynamic array, similar to a Vector in Java
            try
            {
                ArrayList list = new ArrayList();
                list.Add(index.ToString());
                // Gives cell text such as "Port: 2".
                list.Add("Port: " + iPort.ToString());
                list.Add(PDOdesc);
                // Uses the current culture's default format, so 20.5 shows as "20.5 V" under a
                // culture with a point decimal separator.
                list.Add(Voltage.ToString() + " V");
                // Zero current is written with format "0" as "0 A"; other values keep up to four
                // decimals without trailing zeros, so 2.25 gives "2.25 A" and 3 gives "3 A".
                if (current == 0)
                    list.Add(current.ToString("0") + " A");
                else
                    list.Add(current.ToString("#0.####") + " A");
                // These six dashes hold the places for the measured Vbus and Vconn values and both
                // results, columns 5 to 10. BRIVATRAUpdateGridCellValue fills them in later by
                // index.
                list.Add("-");
                list.Add("-");
                list.Add("-");
                list.Add("-");
                list.Add("-");
                list.Add("-");
                BRIVATRAAddRow(list);

            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never assigns components, so it is normally null here; the grid,
            // as a child in Controls, is disposed by the base Control.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            brivatraSprGridSetPDO = new BRIVATRASuperGrid();
            SuspendLayout();
            // 
            // brivatraSprGridSetPDO
            // 
            brivatraSprGridSetPDO.AutoScroll = true;
            brivatraSprGridSetPDO.Font = new Font("Arial", 9, FontStyle.Regular, GraphicsUnit.Point, 0);
            brivatraSprGridSetPDO.Location = new Point(3, 0);
            brivatraSprGridSetPDO.Margin = new Padding(4);
            brivatraSprGridSetPDO.Name = "brivatraSprGridSetPDO";
            brivatraSprGridSetPDO.Size = new Size(844, 449);
            brivatraSprGridSetPDO.TabIndex = 28;
            // 
            // TBTPwrtestinggrid
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoScroll = true;
            Controls.Add(brivatraSprGridSetPDO);
            Name = "TBTPwrtestinggrid";
            Size = new Size(868, 472);
            ResumeLayout(false);

        }

        #endregion

    }
}
