// Stands in for DevComponents SuperGrid and AdvTree (part of DotNetBar, not served): the called types and members, a plain data grid model.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar.SuperGrid
{
    public enum ColumnAutoSizeMode { NotSet, None, AllCells, DisplayedCells, ColumnHeader, Fill }
    public enum ColumnHeaderClickBehavior { NotSet, None, Select, SortAndReorder }
    public enum SelectionGranularity { Cell, Row, RowWithCellHighlight }
    public enum RelativeSelection { None, Primary, First, Last }
    public enum ImageSizeMode { Normal, Autosize, CenterImage, Stretch, Zoom }

    public class CellVisualStyle { public Style.Alignment Alignment { get; set; } public Font Font { get; set; } }
    public class CellVisualStyles { public CellVisualStyle Default { get; } = new CellVisualStyle(); }
    public class DefaultVisualStyles { public CellVisualStyles CellStyles { get; } = new CellVisualStyles(); }
    public class FilterExprColors { public Color SysFunction { get; set; } }

    public class GridElement { public object Tag { get; set; } }
    public class GridCell : GridElement
    {
        public GridCell() { }
        public GridCell(object value) { Value = value; }
        public object Value { get; set; }
    }
    public class GridColumn : GridElement
    {
        public GridColumn() { }
        public GridColumn(string name) { Name = name; }
        public string Name { get; set; }
        public string HeaderText { get; set; }
        public ColumnAutoSizeMode AutoSizeMode { get; set; }
        public CellVisualStyles CellStyles { get; } = new CellVisualStyles();
        public object[] EditorParams { get; set; }
        public Type EditorType { get; set; }
        public int FillWeight { get; set; }
        public bool ReadOnly { get; set; }
        public string ToolTip { get; set; }
        public bool Visible { get; set; } = true;
        public int Width { get; set; }
    }
    public class GridCellCollection : List<GridCell>
    {
        public GridCell this[string name] { get { return null; } }
    }
    public class GridRow : GridElement
    {
        public GridRow() { }
        public GridRow(params object[] values) { foreach (var v in values) Cells.Add(new GridCell(v)); }
        public GridCellCollection Cells { get; } = new GridCellCollection();
    }
    public class GridItemsCollection : List<GridElement> { }
    public class GridColumnCollection : List<GridColumn>
    {
        public GridColumn this[string name] { get { return Find(c => c.Name == name); } }
    }
    public class GridColumnHeader { public int RowHeight { get; set; } }
    public class GridPanel : GridElement
    {
        public GridItemsCollection Rows { get; } = new GridItemsCollection();
        public GridColumnCollection Columns { get; } = new GridColumnCollection();
        public GridColumnHeader ColumnHeader { get; } = new GridColumnHeader();
        public DefaultVisualStyles DefaultVisualStyles { get; } = new DefaultVisualStyles();
        public bool AllowEdit { get; set; }
        public bool AllowRowInsert { get; set; }
        public bool AllowRowResize { get; set; }
        public bool AutoGenerateColumns { get; set; }
        public ColumnAutoSizeMode ColumnAutoSizeMode { get; set; }
        public ColumnHeaderClickBehavior ColumnHeaderClickBehavior { get; set; }
        public RelativeSelection InitialSelection { get; set; }
        public bool MultiSelect { get; set; }
        public int RowHeaderWidth { get; set; }
        public SelectionGranularity SelectionGranularity { get; set; }
        public bool ShowRowHeaders { get; set; }
        public bool UseAlternateRowStyle { get; set; }
    }
    public class GridTextBoxXEditControl : DevComponents.DotNetBar.Controls.TextBoxX { }
    public class GridProgressBarXEditControl : ProgressBar { }
    public class GridImageEditControl : Control { public ImageList ImageList { get; set; } public ImageSizeMode ImageSizeMode { get; set; } }
    public class GridCellEventArgs : EventArgs
    {
        public GridCellEventArgs(GridPanel panel, GridCell cell) { GridPanel = panel; GridCell = cell; }
        public GridPanel GridPanel { get; }
        public GridCell GridCell { get; }
    }
    public class GridRowClickEventArgs : EventArgs
    {
        public GridRowClickEventArgs(GridPanel panel, GridRow row) { GridPanel = panel; GridRow = row; }
        public GridPanel GridPanel { get; }
        public GridRow GridRow { get; }
    }
    public class SuperGridControl : Control
    {
        public GridPanel PrimaryGrid { get; } = new GridPanel();
        public DefaultVisualStyles DefaultVisualStyles { get; } = new DefaultVisualStyles();
        public FilterExprColors FilterExprColors { get; } = new FilterExprColors();
        public string LicenseKey { get; set; }
        public event EventHandler<GridCellEventArgs> CellMouseEnter;
        public event EventHandler<GridRowClickEventArgs> RowClick;
    }
}

namespace DevComponents.DotNetBar.SuperGrid.Style
{
    public enum Alignment { NotSet, TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }
}

namespace DevComponents.AdvTree
{
    public class NodeCollection : List<Node> { }
    public class Node
    {
        public Node() { }
        public Node(string text) { Text = text; }
        public string Text { get; set; }
        public object Tag { get; set; }
        public bool Expanded { get; set; }
        public NodeCollection Nodes { get; } = new NodeCollection();
    }
    public class AdvTree : Control { public NodeCollection Nodes { get; } = new NodeCollection(); }
    public class TreeNodeMouseEventArgs : EventArgs { public Node Node { get; set; } }
}
