// Stands in for Telerik UI for WinForms (commercial, not served): the read-only grids of the
// Bridge Manager, a DataGridView that shows only the designer's columns, each bound to the
// property its FieldName names (matched without regard to case).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    /// <summary>
    /// Imitates Telerik's RadGridView on a WinForms DataGridView: some template and column settings
    /// map onto DataGridView properties, others are only stored, and the grid's cell formatting is
    /// passed on to CellFormatting handlers as a small cell element that tells whether the cell is
    /// current and its row selected.
    /// </summary>
    public delegate void CellFormattingEventHandler(object sender, CellFormattingEventArgs e);

    public class RadGridView : DataGridView
    {
        public RadGridView()
        {
            AutoGenerateColumns = false;
            MasterTemplate = new MasterGridViewTemplate(this);
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            MultiSelect = false;
            BackgroundColor = SystemColors.Window;
        }

        public new event CellFormattingEventHandler CellFormatting;

        public string ThemeName { get; set; }
        public MasterGridViewTemplate MasterTemplate { get; }
        public bool EnableAnalytics { get; set; }
        public bool EnableGestures { get; set; }
        public bool EnableHotTracking { get; set; }
        /// <summary>
        /// ShowGroupPanel is only stored in this stub and nothing is drawn; Telerik's RadGridView
        /// shows a grouping panel above the rows when it is true.
        /// </summary>
        public bool ShowGroupPanel { get; set; }
        public bool ShowGroupPanelScrollbars { get; set; }
        public bool ShowItemToolTips { get; set; }
        public bool ShowNoDataText { get; set; }

        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            base.OnCellFormatting(e);
            if (CellFormatting == null || e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }

            bool isCurrent = CurrentCell != null && CurrentCell.RowIndex == e.RowIndex && CurrentCell.ColumnIndex == e.ColumnIndex;
            var cell = new GridCellElement(isCurrent, new GridViewRowInfo(Rows[e.RowIndex].Selected));
            CellFormatting(this, new CellFormattingEventArgs(cell));
        }
    }

    /// <summary>The grid's settings as a template; each one is applied to the DataGridView.</summary>
    public class MasterGridViewTemplate : ISupportInitialize
    {
        private readonly RadGridView _grid;

        internal MasterGridViewTemplate(RadGridView grid)
        {
            _grid = grid;
            Columns = new GridViewColumnCollection(grid);
        }

        public GridViewColumnCollection Columns { get; }
        public TableViewDefinition ViewDefinition { get; set; }
        public bool AllowAddNewRow { get => _grid.AllowUserToAddRows; set => _grid.AllowUserToAddRows = value; }
        public bool AllowDeleteRow { get => _grid.AllowUserToDeleteRows; set => _grid.AllowUserToDeleteRows = value; }
        public bool AllowColumnReorder { get => _grid.AllowUserToOrderColumns; set => _grid.AllowUserToOrderColumns = value; }
        public bool AllowRowResize { get => _grid.AllowUserToResizeRows; set => _grid.AllowUserToResizeRows = value; }
        public bool AllowEditRow { get => !_grid.ReadOnly; set => _grid.ReadOnly = !value; }
        public bool ShowRowHeaderColumn { get => _grid.RowHeadersVisible; set => _grid.RowHeadersVisible = value; }
        public bool AllowCellContextMenu { get; set; }
        public bool AllowColumnChooser { get; set; }
        public bool AllowColumnHeaderContextMenu { get; set; }
        public bool AllowDragToGroup { get; set; }
        public bool AllowRowHeaderContextMenu { get; set; }
        public bool EnableGrouping { get; set; }

        public bool EnableAlternatingRowColor
        {
            get => !_grid.AlternatingRowsDefaultCellStyle.BackColor.IsEmpty;
            set => _grid.AlternatingRowsDefaultCellStyle.BackColor = value ? Color.FromArgb(242, 242, 242) : Color.Empty;
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class GridViewColumnCollection
    {
        private readonly RadGridView _grid;
        internal GridViewColumnCollection(RadGridView grid) { _grid = grid; }
        public void Add(GridViewTextBoxColumn column) => _grid.Columns.Add(column);
    }

    /// <summary>A text column bound to the property named by FieldName.</summary>
    public class GridViewTextBoxColumn : DataGridViewTextBoxColumn
    {
        public string FieldName { get => DataPropertyName; set => DataPropertyName = value; }
        public Type DataType { get => ValueType; set => ValueType = value; }
        public int MinWidth { get => MinimumWidth; set => MinimumWidth = value; }

        public bool AllowResize
        {
            get => Resizable != DataGridViewTriState.False;
            set => Resizable = value ? DataGridViewTriState.True : DataGridViewTriState.False;
        }

        /// <summary>DataGridViewContentAlignment has the same values as ContentAlignment.</summary>
        public ContentAlignment HeaderTextAlignment
        {
            get => (ContentAlignment)HeaderCell.Style.Alignment;
            set => HeaderCell.Style.Alignment = (DataGridViewContentAlignment)value;
        }

        public bool AllowSearching { get; set; }
        public bool AllowCellMerging { get; set; }
        public bool AllowFiltering { get; set; }
        public bool AllowGroup { get; set; }
        public bool AllowHide { get; set; }
        public bool AllowNaturalSort { get; set; }
        public bool AllowReorder { get; set; }
    }

    /// <summary>The view is always the plain table, so the definition carries nothing.</summary>
    public class TableViewDefinition { }

    public class CellFormattingEventArgs : EventArgs
    {
        public CellFormattingEventArgs(GridCellElement cellElement) { CellElement = cellElement; }
        public GridCellElement CellElement { get; }
    }

    /// <summary>The cell being formatted. DrawFill is recorded; the grid paints its own fill.</summary>
    public class GridCellElement
    {
        internal GridCellElement(bool isCurrent, GridViewRowInfo rowInfo) { IsCurrent = isCurrent; RowInfo = rowInfo; }
        public bool IsCurrent { get; }
        public GridViewRowInfo RowInfo { get; }
        public bool DrawFill { get; set; } = true;
    }

    public class GridViewRowInfo
    {
        internal GridViewRowInfo(bool isSelected) { IsSelected = isSelected; }
        public bool IsSelected { get; }
    }
}
