// Stand-in for DevExpress.XtraGrid.Views.Grid.GridView: a DataGridView-based view with sorting, one grouping level, summaries, row handles and the view events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DevExpress.XtraGrid.Views.Grid
{
    public class GridView : BaseView
    {
        /// <summary>One shown line: a data row (handle 0..n-1, in sorted order) or a group row (handle -1, -2 ...).</summary>
        private class Line
        {
            public int Handle;
            public bool IsGroup;
            public object GroupValue;
            public List<int> Rows;
        }

        private static readonly object NullKey = new object();
        private object dataSource;
        private IList list = new object[0];
        private List<int> order = new List<int>();
        private int[] handleOf = new int[0];
        private readonly List<Line> lines = new List<Line>();
        private readonly Dictionary<object, bool> expanded = new Dictionary<object, bool>();
        private List<GridColumn> shownColumns = new List<GridColumn>();
        private string columnSignature;
        private Panel host;
        private DataGridView grid, footer;
        private Label caption;
        private bool filling;
        private int detailHandle = GridControl.InvalidRowHandle, detailIndex = -1;

        public GridColumnCollection Columns { get; } = new GridColumnCollection();
        public GridColumnSortInfoCollection SortInfo { get; } = new GridColumnSortInfoCollection();
        public GridSummaryItemCollection GroupSummary { get; } = new GridSummaryItemCollection();
        public int GroupCount { get; set; }
        public DrawFocusRectStyle FocusRectStyle { get; set; } = DrawFocusRectStyle.CellFocus;
        public ScrollVisibility HorzScrollVisibility { get; set; }
        public string ViewCaption { get; set; } = "";
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsPrint OptionsPrint { get; } = new GridOptionsPrint();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        /// <summary>
        /// FocusRectStyle, HorzScrollVisibility, OptionsPrint, OptionsSelection, ShowGroupPanel and
        /// ShowDetailButtons are only stored and never read here, while in DevExpress they change
        /// the focus frame, the horizontal scroll bar, printing, the focused cell's look, the group
        /// panel and the detail buttons.
        /// </summary>
        public GridOptionsView OptionsView { get; } = new GridOptionsView();

        public event RowStyleEventHandler RowStyle;
        public event RowCellStyleEventHandler RowCellStyle;
        /// <summary>
        /// In this stub ShowingEditor is raised only when a button cell is clicked, whereas
        /// DevExpress raises it before any cell editor opens.
        /// </summary>
        public event CancelEventHandler ShowingEditor;
        public event CustomColumnDisplayTextEventHandler CustomColumnDisplayText;
        public event CustomColumnSortEventHandler CustomColumnSort;
        public event RowCellCustomDrawEventHandler CustomDrawCell;

        /// <summary>Number of data rows (their handles are 0 .. DataRowCount-1 in the shown order).</summary>
        public int DataRowCount => order.Count;

        /// <summary>The shown columns in their order (a grouped column shows in its group rows instead).</summary>
        public IList<GridColumn> VisibleColumns =>
            Columns.Where(c => c.Visible && c != GroupColumn).OrderBy(c => c.VisibleIndex).ThenBy(c => Columns.IndexOf(c)).ToList();

        public int FocusedRowHandle
        {
            get
            {
                int row = grid?.CurrentCell?.RowIndex ?? -1;
                return row >= 0 && row < lines.Count ? lines[row].Handle : GridControl.InvalidRowHandle;
            }
            set
            {
                int row = lines.FindIndex(l => l.Handle == value);
                if (grid == null || row < 0 || grid.Columns.Count == 0) return;
                int col = Math.Min(grid.Columns.Count - 1, Math.Max(0, grid.CurrentCell?.ColumnIndex ?? 0));
                grid.CurrentCell = grid.Rows[row].Cells[col];
            }
        }

        public GridColumn FocusedColumn
        {
            get
            {
                int col = grid?.CurrentCell?.ColumnIndex ?? -1;
                return col >= 0 && col < shownColumns.Count ? shownColumns[col] : shownColumns.FirstOrDefault();
            }
        }

        public object GetFocusedRow() => GetRow(FocusedRowHandle);

        public object GetRow(int rowHandle) => rowHandle >= 0 && rowHandle < order.Count ? list[order[rowHandle]] : null;

        public int GetRowHandle(int listSourceRowIndex) =>
            listSourceRowIndex >= 0 && listSourceRowIndex < handleOf.Length ? handleOf[listSourceRowIndex] : GridControl.InvalidRowHandle;

        public object GetRowCellValue(int rowHandle, string fieldName) => ListHelper.GetValue(GetRow(rowHandle), fieldName);

        public object GetRowCellValue(int rowHandle, GridColumn column) => GetRowCellValue(rowHandle, column?.FieldName);

        public string GetRowCellDisplayText(int rowHandle, string fieldName)
        {
            GridColumn column = Columns[fieldName];
            return column != null ? GetRowCellDisplayText(rowHandle, column) : Convert.ToString(GetRowCellValue(rowHandle, fieldName));
        }

        public string GetRowCellDisplayText(int rowHandle, GridColumn column) =>
            rowHandle >= 0 && rowHandle < order.Count ? GetDisplayText(column, order[rowHandle]) : "";

        public void BestFitColumns()
        {
            if (grid != null && !OptionsView.ColumnAutoWidth) grid.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.AllCells);
        }

        public void ExpandAllGroups()
        {
            foreach (Line line in lines.Where(l => l.IsGroup).ToList()) expanded[line.GroupValue ?? NullKey] = true;
            RefreshData();
        }

        /// <summary>The detail view shown under a master row, or null when that row's detail is not shown.</summary>
        public BaseView GetDetailView(int rowHandle, int relationIndex)
        {
            List<GridLevelNode> nodes = GridControl?.LevelTree.Nodes;
            return rowHandle == detailHandle && relationIndex == detailIndex && nodes != null ? nodes[relationIndex].LevelTemplate : null;
        }

        public int GetVisibleDetailRelationIndex(int rowHandle) => rowHandle == detailHandle ? detailIndex : -1;

        /// <summary>Reads the rows again from the data source, sorts, groups and shows them; the focused row handle is kept.</summary>
        public void RefreshData()
        {
            int focused = FocusedRowHandle;
            list = ListHelper.GetList(dataSource);
            if (Columns.Count == 0) AddColumnsFromData();
            SortRows();
            BuildLines();
            FillGrid();
            if (focused != GridControl.InvalidRowHandle) FocusedRowHandle = focused;
            UpdateDetail();
        }

        internal void SetDataSource(object source)
        {
            dataSource = source;
            RefreshData();
        }

        /// <summary>The control that shows this view: caption, rows and footer.</summary>
        internal Control Host
        {
            get
            {
                if (host == null) CreateControls();
                return host;
            }
        }

        private void CreateControls()
        {
            host = new Panel();
            // The grid is read-only whatever OptionsBehavior.Editable and OptionsColumn.AllowEdit
            // say, and AllowAddRows and AllowDeleteRows are ignored, so unlike DevExpress no cell
            // can be edited and no row added or deleted; only button cells react, through
            // Grid_CellContentClick.
            grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToResizeRows = false,
                RowHeadersVisible = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                BackgroundColor = SystemColors.Window
            };
            footer = new DataGridView
            {
                Dock = DockStyle.Bottom,
                Height = 24,
                ReadOnly = true,
                Enabled = false,
                AllowUserToAddRows = false,
                ColumnHeadersVisible = false,
                RowHeadersVisible = false,
                ScrollBars = ScrollBars.None,
                BackgroundColor = SystemColors.Control
            };
            footer.DefaultCellStyle.BackColor = footer.DefaultCellStyle.SelectionBackColor = SystemColors.Control;
            footer.DefaultCellStyle.SelectionForeColor = SystemColors.ControlText;
            caption = new Label { Dock = DockStyle.Top, Height = 20, TextAlign = ContentAlignment.MiddleLeft, Font = new Font(Control.DefaultFont, FontStyle.Bold) };
            host.Controls.Add(grid);
            host.Controls.Add(footer);
            host.Controls.Add(caption);
            grid.CurrentCellChanged += (s, e) => { if (!filling) UpdateDetail(); };
            grid.CellClick += (s, e) => { if (e.ColumnIndex == 0) ToggleGroup(e.RowIndex); };
            grid.CellDoubleClick += (s, e) => { if (e.ColumnIndex > 0) ToggleGroup(e.RowIndex); };
            grid.CellContentClick += Grid_CellContentClick;
            grid.ColumnHeaderMouseClick += Grid_ColumnHeaderMouseClick;
            grid.CellPainting += Grid_CellPainting;
            grid.RowPostPaint += Grid_RowPostPaint;
            grid.ColumnWidthChanged += (s, e) => SyncFooter();
            grid.Scroll += (s, e) => SyncFooter();
            FillGrid();
        }

        private void AddColumnsFromData()
        {
            foreach (string field in ListHelper.GetFieldNames(list))
                Columns.Add(new GridColumn { FieldName = field, Caption = field, Name = "col" + field, Visible = true, VisibleIndex = Columns.Count });
        }

        private void SortRows()
        {
            order = Enumerable.Range(0, list.Count).ToList();
            List<GridColumnSortInfo> sorts = SortInfo.Where(s => s.Column != null && s.SortOrder != ColumnSortOrder.None).ToList();
            if (sorts.Count > 0)
            {
                try { order.Sort((a, b) => CompareRows(sorts, a, b)); }
                catch (InvalidOperationException) { order = Enumerable.Range(0, list.Count).ToList(); }
            }
            handleOf = new int[list.Count];
            for (int h = 0; h < order.Count; h++) handleOf[order[h]] = h;
        }

        private int CompareRows(List<GridColumnSortInfo> sorts, int a, int b)
        {
            if (a == b) return 0;
            foreach (GridColumnSortInfo sort in sorts)
            {
                GridColumn column = sort.Column;
                object va = ListHelper.GetValue(list[a], column.FieldName), vb = ListHelper.GetValue(list[b], column.FieldName);
                int result;
                if (column.SortMode == ColumnSortMode.Custom)
                {
                    CustomColumnSortEventArgs e = new CustomColumnSortEventArgs(column, va, vb, list[a], list[b], a, b, sort.SortOrder);
                    CustomColumnSort?.Invoke(this, e);
                    result = e.Handled ? e.Result : CompareValues(va, vb);
                }
                else result = CompareValues(va, vb);
                if (result != 0) return sort.SortOrder == ColumnSortOrder.Descending ? -result : result;
            }
            return a.CompareTo(b);
        }

        private static int CompareValues(object a, object b)
        {
            if (a is DBNull) a = null;
            if (b is DBNull) b = null;
            if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
            if (a.GetType() == b.GetType() && a is IComparable ca) return ca.CompareTo(b);
            if (a is IConvertible && b is IConvertible && !(a is string) && !(b is string))
            {
                try { return Convert.ToDecimal(a).CompareTo(Convert.ToDecimal(b)); }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException) { }
            }
            return string.Compare(Convert.ToString(a), Convert.ToString(b), StringComparison.CurrentCulture);
        }

        /// <summary>
        /// Only one grouping level exists in this stub: any GroupCount above zero groups by the
        /// first sort column alone, whereas DevExpress groups by the first GroupCount sort columns,
        /// one level each.
        /// </summary>
        private GridColumn GroupColumn => GroupCount > 0 ? SortInfo.FirstOrDefault()?.Column : null;

        private void BuildLines()
        {
            lines.Clear();
            GridColumn groupColumn = GroupColumn;
            if (groupColumn == null)
            {
                for (int h = 0; h < order.Count; h++) lines.Add(new Line { Handle = h });
                return;
            }
            int group = 0;
            for (int h = 0; h < order.Count;)
            {
                object value = ListHelper.GetValue(list[order[h]], groupColumn.FieldName);
                Line line = new Line { Handle = -(++group), IsGroup = true, GroupValue = value is DBNull ? null : value, Rows = new List<int>() };
                while (h < order.Count && Equals(Normalize(ListHelper.GetValue(list[order[h]], groupColumn.FieldName)), line.GroupValue)) line.Rows.Add(h++);
                lines.Add(line);
                if (!expanded.TryGetValue(line.GroupValue ?? NullKey, out bool open)) open = OptionsBehavior.AutoExpandAllGroups;
                if (open) lines.AddRange(line.Rows.Select(r => new Line { Handle = r }));
            }
        }

        private static object Normalize(object value) => value is DBNull ? null : value;

        private string GetDisplayText(GridColumn column, int listIndex)
        {
            object value = ListHelper.GetValue(list[listIndex], column.FieldName);
            string text = column.DisplayFormat.Format(value);
            if (CustomColumnDisplayText == null) return text;
            CustomColumnDisplayTextEventArgs e = new CustomColumnDisplayTextEventArgs(column, listIndex, value, text);
            CustomColumnDisplayText(this, e);
            return e.DisplayText ?? "";
        }

        private bool IsCheckColumn(GridColumn column) =>
            column.ColumnEdit is RepositoryItemCheckEdit
            || column.ColumnEdit == null && list.Count > 0 && ListHelper.GetValue(list[0], column.FieldName) is bool;

        private void FillGrid()
        {
            if (grid == null) return;
            filling = true;
            try
            {
                caption.Visible = OptionsView.ShowViewCaption;
                caption.Text = ViewCaption;
                SyncColumns();
                grid.Rows.Clear();
                foreach (Line line in lines) grid.Rows.Add(CreateRow(line));
                FillFooter();
            }
            finally { filling = false; }
        }

        private void SyncColumns()
        {
            shownColumns = VisibleColumns.ToList();
            string signature = string.Join("|", shownColumns.Select(c => c.FieldName + ":" + c.Caption + ":" + IsCheckColumn(c))) + OptionsView.ColumnAutoWidth;
            if (signature == columnSignature) return;
            columnSignature = signature;
            grid.Columns.Clear();
            footer.Columns.Clear();
            grid.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            footer.AutoSizeColumnsMode = grid.AutoSizeColumnsMode;
            foreach (GridColumn column in shownColumns)
            {
                DataGridViewColumn col = IsCheckColumn(column) ? new DataGridViewCheckBoxColumn { ThreeState = true }
                    : column.ColumnEdit is RepositoryItemButtonEdit ? new DataGridViewButtonColumn()
                    : (DataGridViewColumn)new DataGridViewTextBoxColumn();
                col.Name = column.Name;
                col.HeaderText = column.GetCaption();
                col.MinimumWidth = Math.Max(2, column.MinWidth);
                col.Width = Math.Max(col.MinimumWidth, column.Width);
                col.FillWeight = Math.Max(1, column.Width);
                col.SortMode = DataGridViewColumnSortMode.Programmatic;
                grid.Columns.Add(col);
                footer.Columns.Add(new DataGridViewTextBoxColumn { Width = col.Width, FillWeight = col.FillWeight, MinimumWidth = col.MinimumWidth });
            }
            foreach (GridColumnSortInfo sort in SortInfo)
            {
                int index = shownColumns.IndexOf(sort.Column);
                if (index >= 0) grid.Columns[index].HeaderCell.SortGlyphDirection = sort.SortOrder == ColumnSortOrder.Descending ? SortOrder.Descending : SortOrder.Ascending;
            }
        }

        private DataGridViewRow CreateRow(Line line)
        {
            DataGridViewRow row = new DataGridViewRow();
            row.CreateCells(grid);
            if (line.IsGroup)
            {
                for (int c = 0; c < shownColumns.Count; c++) row.Cells[c].Value = grid.Columns[c] is DataGridViewCheckBoxColumn ? (object)CheckState.Unchecked : "";
                row.DefaultCellStyle.BackColor = SystemColors.ControlLight;
                return row;
            }
            int listIndex = order[line.Handle];
            object item = list[listIndex];
            for (int c = 0; c < shownColumns.Count; c++)
            {
                GridColumn column = shownColumns[c];
                object value = ListHelper.GetValue(item, column.FieldName);
                if (grid.Columns[c] is DataGridViewCheckBoxColumn)
                    row.Cells[c].Value = column.ColumnEdit is RepositoryItemCheckEdit check ? check.GetCheckState(value)
                        : value is bool b ? (b ? CheckState.Checked : CheckState.Unchecked) : CheckState.Indeterminate;
                else if (grid.Columns[c] is DataGridViewButtonColumn)
                    row.Cells[c].Value = ((RepositoryItemButtonEdit)column.ColumnEdit).Buttons.Select(x => x.Caption).FirstOrDefault(x => x != "") ?? "...";
                else row.Cells[c].Value = GetDisplayText(column, listIndex);
            }
            ApplyStyles(row, line.Handle);
            return row;
        }

        private void ApplyStyles(DataGridViewRow row, int handle)
        {
            RowStyleEventArgs rowStyle = new RowStyleEventArgs(handle, new AppearanceObject());
            RowStyle?.Invoke(this, rowStyle);
            SetStyle(row.DefaultCellStyle, rowStyle.Appearance, rowStyle.HighPriority);
            if (RowCellStyle == null) return;
            for (int c = 0; c < shownColumns.Count; c++)
            {
                RowCellStyleEventArgs cellStyle = new RowCellStyleEventArgs(handle, shownColumns[c], GetRowCellValue(handle, shownColumns[c]), new AppearanceObject());
                RowCellStyle(this, cellStyle);
                if (!rowStyle.HighPriority) SetStyle(row.Cells[c].Style, cellStyle.Appearance, false);
            }
        }

        private void SetStyle(DataGridViewCellStyle style, AppearanceObject appearance, bool overFocus)
        {
            if (appearance.Options.UseBackColor && !appearance.BackColor.IsEmpty)
            {
                style.BackColor = appearance.BackColor;
                if (overFocus) style.SelectionBackColor = ControlPaint.Dark(appearance.BackColor, 0.1f);
            }
            if (appearance.Options.UseForeColor && !appearance.ForeColor.IsEmpty)
            {
                style.ForeColor = appearance.ForeColor;
                if (overFocus) style.SelectionForeColor = appearance.ForeColor;
            }
            if (appearance.Font != null || appearance.FontStyleDelta != FontStyle.Regular) style.Font = appearance.GetFont(grid.Font);
        }

        private void FillFooter()
        {
            footer.Visible = OptionsView.ShowFooter;
            footer.Rows.Clear();
            if (!OptionsView.ShowFooter || shownColumns.Count == 0) return;
            List<object> rows = order.Select(i => list[i]).ToList();
            footer.Rows.Add(shownColumns.Select(c => (object)string.Join(" ", c.Summary.Select(s => s.GetText(rows)))).ToArray());
            footer.ClearSelection();
            SyncFooter();
        }

        private void SyncFooter()
        {
            if (footer == null || !footer.Visible || footer.Columns.Count != grid.Columns.Count) return;
            for (int c = 0; c < grid.Columns.Count; c++) footer.Columns[c].Width = grid.Columns[c].Width;
            footer.HorizontalScrollingOffset = grid.HorizontalScrollingOffset;
        }

        private string GetGroupText(Line line)
        {
            GridColumn column = GroupColumn;
            string value = line.Rows.Count > 0 ? GetDisplayText(column, order[line.Rows[0]]) : "";
            List<object> rows = line.Rows.Select(h => list[order[h]]).ToList();
            // ShowInGroupColumnFooter is never read here, so every group summary is appended to
            // the group row's text, unlike DevExpress, which can show it in the group footer under
            // the given column.
            string summaries = string.Join(" ", GroupSummary.Select(s => s.GetText(rows)));
            return column.GetCaption() + ": " + value + (summaries != "" ? " " + summaries : "");
        }

        private void Grid_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            if (e.RowIndex >= lines.Count || !lines[e.RowIndex].IsGroup) return;
            Line line = lines[e.RowIndex];
            Rectangle bounds = new Rectangle(e.RowBounds.Left, e.RowBounds.Top, grid.ClientSize.Width, e.RowBounds.Height - 1);
            bool selected = grid.Rows[e.RowIndex].Selected;
            using (Brush back = new SolidBrush(selected ? SystemColors.Highlight : SystemColors.ControlLight))
                e.Graphics.FillRectangle(back, bounds);
            bool open = expanded.TryGetValue(line.GroupValue ?? NullKey, out bool o) ? o : OptionsBehavior.AutoExpandAllGroups;
            using (Font bold = new Font(grid.Font, FontStyle.Bold))
                TextRenderer.DrawText(e.Graphics, (open ? "[-] " : "[+] ") + GetGroupText(line), bold, bounds,
                    selected ? SystemColors.HighlightText : SystemColors.ControlText, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
        }

        private void Grid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (CustomDrawCell == null || e.RowIndex < 0 || e.ColumnIndex < 0 || e.RowIndex >= lines.Count || lines[e.RowIndex].IsGroup) return;
            int handle = lines[e.RowIndex].Handle;
            GridColumn column = shownColumns[e.ColumnIndex];
            GridCellInfo cell = new GridCellInfo(column, handle, e.CellBounds);
            RowCellCustomDrawEventArgs args = new RowCellCustomDrawEventArgs(new Utils.Drawing.GraphicsCache(e.Graphics), e.CellBounds, cell, column,
                handle, GetRowCellValue(handle, column), Convert.ToString(e.FormattedValue));
            CustomDrawCell(this, args);
            if (args.Handled) { e.Handled = true; return; }
            if (cell.ViewInfo.ShowErrorIcon && cell.ViewInfo.ErrorIcon != null)
            {
                e.Paint(e.ClipBounds, DataGridViewPaintParts.All);
                Rectangle icon = cell.ViewInfo.ErrorIconBounds;
                if (icon.IsEmpty) { cell.ViewInfo.CalcViewInfo(e.Graphics); icon = cell.ViewInfo.ErrorIconBounds; }
                e.Graphics.DrawImage(cell.ViewInfo.ErrorIcon, icon);
                e.Handled = true;
            }
        }

        /// <summary>Opens or closes a group row (a click on its first cell or a double click).</summary>
        private void ToggleGroup(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex >= lines.Count || !lines[rowIndex].IsGroup) return;
            Line line = lines[rowIndex];
            object key = line.GroupValue ?? NullKey;
            expanded[key] = !(expanded.TryGetValue(key, out bool open) ? open : OptionsBehavior.AutoExpandAllGroups);
            RefreshData();
            FocusedRowHandle = line.Handle;
        }

        /// <summary>A click on a cell button: the editor may be refused by ShowingEditor, else the repository item raises ButtonClick.</summary>
        private void Grid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || e.RowIndex >= lines.Count || lines[e.RowIndex].IsGroup) return;
            GridColumn column = shownColumns[e.ColumnIndex];
            if (!(column.ColumnEdit is RepositoryItemButtonEdit buttonEdit) || !OptionsBehavior.Editable || !column.OptionsColumn.AllowEdit) return;
            grid.CurrentCell = grid.Rows[e.RowIndex].Cells[e.ColumnIndex];
            CancelEventArgs showing = new CancelEventArgs();
            ShowingEditor?.Invoke(this, showing);
            // The first button is always passed, whereas DevExpress passes the button that was
            // actually clicked.
            if (!showing.Cancel) buttonEdit.RaiseButtonClick(buttonEdit, buttonEdit.Buttons.FirstOrDefault());
        }

        private void Grid_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.ColumnIndex < 0 || e.ColumnIndex >= shownColumns.Count || e.Button != MouseButtons.Left) return;
            GridColumn column = shownColumns[e.ColumnIndex];
            if (column.OptionsColumn.AllowSort == DefaultBoolean.False) return;
            int keep = GroupColumn != null ? 1 : 0;
            GridColumnSortInfo current = SortInfo.FirstOrDefault(s => s.Column == column);
            ColumnSortOrder next = current?.SortOrder == ColumnSortOrder.Ascending ? ColumnSortOrder.Descending : ColumnSortOrder.Ascending;
            // Shift is not checked, so a click always replaces every sort except the grouping one;
            // in DevExpress a Shift+click adds the column to the existing sort instead.
            if (keep == 1 && SortInfo[0].Column == column)
                SortInfo[0] = new GridColumnSortInfo(column, next);
            else
            {
                SortInfo.RemoveRange(keep, SortInfo.Count - keep);
                SortInfo.Add(new GridColumnSortInfo(column, next));
            }
            columnSignature = null;
            RefreshData();
        }

        /// <summary>Shows the focused row's detail rows (the relation of the first level node with a template) in that template view.</summary>
        private void UpdateDetail()
        {
            // The detail here follows the focused row, so at most one master row shows details at
            // a time, and only through the first level node whose template is a GridView;
            // DevExpress instead opens details per master row when it is expanded, for any of its
            // relations.
            if (GridControl == null || GridControl.MainView != this) return;
            List<GridLevelNode> nodes = GridControl.LevelTree.Nodes;
            int index = nodes.FindIndex(n => n.LevelTemplate is GridView);
            if (index < 0) return;
            int handle = FocusedRowHandle;
            object row = GetRow(handle);
            IList children = row == null ? null : ListHelper.GetChildList(row, nodes[index].RelationName);
            detailHandle = children != null ? handle : GridControl.InvalidRowHandle;
            detailIndex = children != null ? index : -1;
            ((GridView)nodes[index].LevelTemplate).SetDataSource(children);
        }
    }
}
