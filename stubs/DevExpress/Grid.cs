// Stand-in for the DevExpress WinForms suite (XtraGrid), written on Windows Forms: a GridControl hosting a
// DataGridView; its GridView shows the rows of a DataTable (filtered by ActiveFilterString), edits cells in an
// editor laid over the focused cell and writes posted values to the DataRows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.Data
{
    /// <summary>
    /// Only Sum and None exist here, while DevExpress also offers Count, Min, Max, Average and
    /// Custom.
    /// </summary>
    public enum SummaryItemType { Sum, None }
}

namespace DevExpress.Utils
{
    public enum EditorShowMode { Default, Click }

    /// <summary>Base of the option classes: a setter that matters tells the view.</summary>
    public class BaseOptions
    {
        internal Action Changed;

        protected void Set<T>(ref T field, T value)
        {
            field = value;
            Changed?.Invoke();
        }
    }
}

namespace DevExpress.XtraGrid
{
    public class GridControl : UserControl, ISupportInitialize
    {
        public const int InvalidRowHandle = int.MinValue;
        readonly ViewGrid grid = new ViewGrid();
        BaseView mainView;
        object dataSource;

        public GridControl()
        {
            Footer = new Panel { Dock = DockStyle.Bottom, Height = 22, Visible = false, BackColor = SystemColors.Control };
            grid.Dock = DockStyle.Fill;
            Controls.Add(grid);
            Controls.Add(Footer);
        }

        /// <summary>The DataGridView that shows the main view's rows.</summary>
        public DataGridView Grid { get { return grid; } }

        internal Panel Footer { get; }

        public List<BaseView> ViewCollection { get; } = new List<BaseView>();

        public BaseView MainView
        {
            get { return mainView; }
            set
            {
                if (mainView == value)
                {
                    return;
                }
                mainView = value;
                if (value != null)
                {
                    value.GridControl = this;
                    value.Attach(this);
                    value.Bind(dataSource as DataTable);
                }
            }
        }

        public BaseView FocusedView { get { return mainView; } }

        public object DataSource
        {
            get { return dataSource; }
            set
            {
                if (dataSource == value)
                {
                    return;
                }
                dataSource = value;
                if (mainView != null)
                {
                    mainView.Bind(value as DataTable);
                }
                DataSourceChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler DataSourceChanged;

        /// <summary>Keys typed in an open cell editor.</summary>
        public event KeyPressEventHandler EditorKeyPress;

        internal void RaiseEditorKeyPress(KeyPressEventArgs e)
        {
            EditorKeyPress?.Invoke(this, e);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>The grid's DataGridView: every key goes first to the view (KeyDown, then its navigation).</summary>
    internal class ViewGrid : DataGridView
    {
        internal GridView View;

        public ViewGrid()
        {
            ReadOnly = true;
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            AllowUserToResizeRows = false;
            SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            MultiSelect = false;
            RowHeadersWidth = 24;
            BackgroundColor = SystemColors.Window;
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return View != null && View.DoKeyDown(keyData) || base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (View != null)
            {
                View.DoKeyPress(e);
            }
            if (!e.Handled)
            {
                base.OnKeyPress(e);
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (View != null)
            {
                View.Sync();
            }
        }
    }

    public class GridColumnSummaryItem : BaseOptions
    {
        SummaryItemType summaryType = SummaryItemType.None;
        public SummaryItemType SummaryType { get { return summaryType; } set { Set(ref summaryType, value); } }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public enum FilterPopupMode { Default }

    public class OptionsColumn : BaseOptions
    {
        bool allowEdit = true;
        public bool AllowEdit { get { return allowEdit; } set { Set(ref allowEdit, value); } }
    }

    public class GridColumn
    {
        string caption;
        bool visible = true;
        int width = 75;
        internal GridView View;

        public GridColumn()
        {
            OptionsColumn = new OptionsColumn { Changed = Notify };
            SummaryItem = new GridColumnSummaryItem { Changed = Notify };
        }

        public string FieldName { get; set; }
        public string Caption { get { return caption ?? FieldName; } set { caption = value; Notify(); } }
        public bool Visible { get { return visible; } set { visible = value; Notify(); } }
        public int Width { get { return width; } set { width = Math.Max(value, 2); Notify(); } }
        public OptionsColumn OptionsColumn { get; }
        public GridColumnSummaryItem SummaryItem { get; }

        internal void SetWidth(int value) { width = value; }

        void Notify()
        {
            if (View != null)
            {
                View.Sync();
            }
        }
    }

    public class GridColumnCollection : IEnumerable<GridColumn>
    {
        internal readonly List<GridColumn> List = new List<GridColumn>();

        public GridColumn this[string fieldName]
        {
            get { return List.FirstOrDefault(c => string.Equals(c.FieldName, fieldName, StringComparison.OrdinalIgnoreCase)); }
        }

        public IEnumerator<GridColumn> GetEnumerator() { return List.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return List.GetEnumerator(); }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowFilterPanelMode { Default, Never }

    public abstract class BaseView : Component, ISupportInitialize
    {
        GridControl gridControl;

        public string Name { get; set; }

        public GridControl GridControl
        {
            get { return gridControl; }
            set
            {
                gridControl = value;
                if (value != null && value.MainView != this)
                {
                    value.MainView = this;
                }
            }
        }

        internal virtual void Attach(GridControl control) { }
        internal virtual void Bind(DataTable table) { }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle)
        {
            PrevFocusedRowHandle = prevFocusedRowHandle;
            FocusedRowHandle = focusedRowHandle;
        }
        public int PrevFocusedRowHandle { get; }
        public int FocusedRowHandle { get; }
    }

    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value)
        {
            RowHandle = rowHandle;
            Column = column;
            Value = value;
        }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object Value { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class InitNewRowEventArgs : EventArgs
    {
        public InitNewRowEventArgs(int rowHandle) { RowHandle = rowHandle; }
        public int RowHandle { get; }
    }

    public delegate void InitNewRowEventHandler(object sender, InitNewRowEventArgs e);

    public class GridOptionsBehavior : BaseOptions
    {
        bool editable = true;
        public bool Editable { get { return editable; } set { Set(ref editable, value); } }
        /// <summary>
        /// EditorShowMode is stored only. A click on the focused row opens the editor whatever its
        /// value, while DevExpress uses it to choose which mouse action opens a cell editor.
        /// </summary>
        public EditorShowMode EditorShowMode { get; set; }
    }

    public class GridOptionsSelection : BaseOptions
    {
        bool multiSelect;
        public bool MultiSelect { get { return multiSelect; } set { Set(ref multiSelect, value); } }
        public bool InvertSelection { get; set; }
    }

    public class GridOptionsView : BaseOptions
    {
        bool showFooter;
        public bool ShowFooter { get { return showFooter; } set { Set(ref showFooter, value); } }
        /// <summary>
        /// These view options are stored only. This grid never draws a group panel or filter panel,
        /// while DevExpress shows the group panel by default because ShowGroupPanel starts true.
        /// </summary>
        public bool ShowGroupPanel { get; set; } = true;
        public bool ShowGroupedColumns { get; set; }
        public ShowFilterPanelMode ShowFilterPanelMode { get; set; }
    }

    public class GridOptionsCustomization
    {
        /// <summary>
        /// None of these flags is read here. Columns can never be sorted, grouped, filtered, moved
        /// or hidden by the user, while in DevExpress each of these is allowed by default.
        /// </summary>
        public bool AllowQuickHideColumns { get; set; } = true;
        public bool AllowColumnMoving { get; set; } = true;
        public bool AllowGroup { get; set; } = true;
        public bool AllowSort { get; set; } = true;
        public bool AllowFilter { get; set; } = true;
    }

    public class GridOptionsMenu
    {
        /// <summary>
        /// Stored only: no column header menu is ever shown here, while DevExpress shows one when
        /// this is true.
        /// </summary>
        public bool EnableColumnMenu { get; set; } = true;
    }

    public class GridOptionsNavigation
    {
        /// <summary>
        /// AutoFocusNewRow is stored only here. EnterMoveNextColumn is the only navigation option
        /// the key handling reads.
        /// </summary>
        public bool AutoFocusNewRow { get; set; }
        public bool EnterMoveNextColumn { get; set; }
    }

    /// <summary>
    /// Shows the rows of the bound DataTable that are not deleted and pass ActiveFilterString (a DataTable filter
    /// expression); a row handle is the index among them. Rows added through AppendRow stay shown while blank.
    /// </summary>
    public class GridView : BaseView
    {
        const int Invalid = GridControl.InvalidRowHandle;
        DataTable table;
        List<DataRow> rows = new List<DataRow>();
        readonly HashSet<DataRow> pinned = new HashSet<DataRow>();
        HashSet<DataRow> selected = new HashSet<DataRow>();
        int focused = Invalid;
        DataRow focusedRow;
        GridColumn focusedColumn;
        string filter = "";
        ViewGrid grid;
        Control editor;
        object editStart;
        bool posting, syncing, pending;
        int inGrid;

        public GridView()
        {
            Columns = new GridColumnCollection();
            OptionsBehavior = new GridOptionsBehavior { Changed = OptionsChanged };
            OptionsSelection = new GridOptionsSelection { Changed = OptionsChanged };
            OptionsView = new GridOptionsView { Changed = OptionsChanged };
        }

        public GridColumnCollection Columns { get; }
        public GridOptionsBehavior OptionsBehavior { get; }
        public GridOptionsSelection OptionsSelection { get; }
        public GridOptionsView OptionsView { get; }
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public GridOptionsMenu OptionsMenu { get; } = new GridOptionsMenu();
        public GridOptionsNavigation OptionsNavigation { get; } = new GridOptionsNavigation();

        public event KeyEventHandler KeyDown;
        public event KeyPressEventHandler KeyPress;
        public event BaseContainerValidateEditorEventHandler ValidatingEditor;
        public event CellValueChangedEventHandler CellValueChanged;
        public event InitNewRowEventHandler InitNewRow;
        public event FocusedRowChangedEventHandler FocusedRowChanged;

        #region Rows
        public int RowCount { get { return rows.Count; } }

        public string ActiveFilterString
        {
            get { return filter; }
            set
            {
                filter = value ?? "";
                RefreshRows();
            }
        }

        public DataRow GetDataRow(int rowHandle)
        {
            return rowHandle >= 0 && rowHandle < rows.Count ? rows[rowHandle] : null;
        }

        public DataRow GetFocusedDataRow()
        {
            return GetDataRow(focused);
        }

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            DataRow row = GetDataRow(rowHandle);
            return row == null || !row.Table.Columns.Contains(fieldName) ? null : row[fieldName];
        }

        public object GetFocusedRowCellValue(string fieldName)
        {
            return GetRowCellValue(focused, fieldName);
        }

        public string GetRowCellDisplayText(int rowHandle, GridColumn column)
        {
            DataRow row = GetDataRow(rowHandle);
            return row == null || column == null || !row.Table.Columns.Contains(column.FieldName) ? "" : FormatValue(column, row[column.FieldName]);
        }

        /// <summary>The text a cell shows for a value.</summary>
        protected virtual string FormatValue(GridColumn column, object value)
        {
            return ValueText(value);
        }

        static string ValueText(object value)
        {
            if (value is DateTime)
            {
                DateTime d = (DateTime)value;
                // Dates show as yyyy-MM-dd, or with the time when it is not midnight, whatever the
                // culture. DevExpress formats them by the current culture by default.
                return d.ToString(d.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss");
            }
            return value == null || value == DBNull.Value ? "" : Convert.ToString(value);
        }

        public void DeleteRow(int rowHandle)
        {
            DataRow row = GetDataRow(rowHandle);
            if (row != null)
            {
                HideEditor();
                row.Delete();
            }
        }

        public void DeleteSelectedRows()
        {
            HideEditor();
            foreach (DataRow row in GetSelectedRows().Select(GetDataRow).ToList())
            {
                if (row != null && row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached)
                {
                    row.Delete();
                }
            }
        }

        /// <summary>Adds a row to the table that stays shown, whatever the filter, while it is blank; returns its handle.</summary>
        protected int AppendRow()
        {
            if (table == null)
            {
                return Invalid;
            }
            DataRow row = table.NewRow();
            pinned.Add(row);
            table.Rows.Add(row);
            int handle = rows.IndexOf(row);
            return handle < 0 ? Invalid : handle;
        }

        protected static bool IsBlank(DataRow row)
        {
            return row != null && row.Table.Columns.Cast<DataColumn>().All(c =>
                row[c] == DBNull.Value || Equals(row[c], c.DefaultValue) || Equals(row[c], ""));
        }

        protected virtual void RaiseInitNewRow(int rowHandle)
        {
            InitNewRow?.Invoke(this, new InitNewRowEventArgs(rowHandle));
        }

        internal override void Bind(DataTable newTable)
        {
            if (table != null)
            {
                table.RowChanged -= TableChanged;
                table.RowDeleted -= TableChanged;
                table.TableCleared -= TableCleared;
            }
            HideEditor();
            table = newTable;
            pinned.Clear();
            if (table != null)
            {
                table.RowChanged += TableChanged;
                table.RowDeleted += TableChanged;
                table.TableCleared += TableCleared;
                // Unlike DevExpress, which fills Columns from the source only when the view has
                // none, every binding here drops columns whose field the table lacks. It also adds
                // a column for each table field not yet listed, so all fields end up shown unless
                // hidden.
                Columns.List.RemoveAll(c => !table.Columns.Contains(c.FieldName));
                foreach (DataColumn dc in table.Columns)
                {
                    if (Columns[dc.ColumnName] == null)
                    {
                        Columns.List.Add(new GridColumn { FieldName = dc.ColumnName, View = this });
                    }
                }
            }
            RefreshRows();
        }

        void TableChanged(object sender, DataRowChangeEventArgs e) { RefreshRows(); }
        void TableCleared(object sender, DataTableClearEventArgs e) { RefreshRows(); }

        /// <summary>Works out the rows shown, keeps the focus on the same row where it can, and raises FocusedRowChanged.</summary>
        void RefreshRows()
        {
            List<DataRow> shown = new List<DataRow>();
            if (table != null)
            {
                HashSet<DataRow> passing = null;
                if (filter.Trim() != "")
                {
                    // The filter is read as a DataTable.Select expression, not in DevExpress
                    // criteria syntax. An expression that Select rejects leaves no row shown
                    // except pinned blank rows.
                    try { passing = new HashSet<DataRow>(table.Select(filter)); }
                    catch (Exception) { passing = new HashSet<DataRow>(); }
                }
                pinned.RemoveWhere(r => r.RowState == DataRowState.Deleted || r.RowState == DataRowState.Detached || !IsBlank(r));
                shown = table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted && r.RowState != DataRowState.Detached
                    && (passing == null || passing.Contains(r) || pinned.Contains(r))).ToList();
            }
            rows = shown;
            int prev = focused;
            DataRow prevRow = focusedRow;
            int index = focusedRow == null ? -1 : rows.IndexOf(focusedRow);
            if (index < 0)
            {
                index = rows.Count == 0 ? Invalid : Math.Min(Math.Max(prev, 0), rows.Count - 1);
            }
            focused = index;
            focusedRow = GetDataRow(index);
            selected = new HashSet<DataRow>(rows.Where(selected.Contains));
            if (selected.Count == 0 && focusedRow != null)
            {
                selected.Add(focusedRow);
            }
            Sync();
            RaiseFocusChange(prev, prevRow);
        }

        void RaiseFocusChange(int prev, DataRow prevRow)
        {
            if (prev != focused || prevRow != focusedRow)
            {
                FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(prev, focused));
            }
        }
        #endregion

        #region Focus and selection
        public int FocusedRowHandle
        {
            get { return focused; }
            set { FocusRow(value, false); }
        }

        void FocusRow(int handle, bool extend)
        {
            if (handle < 0 || rows.Count == 0 || !PostEditor())
            {
                return;
            }
            handle = Math.Min(handle, rows.Count - 1);
            int prev = focused;
            DataRow prevRow = focusedRow;
            focused = handle;
            focusedRow = rows[handle];
            if (!extend || !OptionsSelection.MultiSelect)
            {
                selected.Clear();
            }
            selected.Add(focusedRow);
            Sync();
            RaiseFocusChange(prev, prevRow);
        }

        /// <summary>The focused column (the first visible one unless another was focused).</summary>
        public GridColumn FocusedColumn
        {
            get { return focusedColumn != null && focusedColumn.Visible && Columns.Contains(focusedColumn) ? focusedColumn : Columns.FirstOrDefault(c => c.Visible); }
            set
            {
                if (value != FocusedColumn && PostEditor())
                {
                    focusedColumn = value;
                    Sync();
                }
            }
        }

        public object FocusedValue
        {
            get { return FocusedColumn == null ? null : GetFocusedRowCellValue(FocusedColumn.FieldName); }
        }

        public int[] GetSelectedRows()
        {
            if (!OptionsSelection.MultiSelect)
            {
                return focused >= 0 ? new[] { focused } : new int[0];
            }
            return Enumerable.Range(0, rows.Count).Where(i => selected.Contains(rows[i])).ToArray();
        }

        void MoveRow(int delta, bool extend)
        {
            if (rows.Count > 0)
            {
                FocusRow(Math.Max(0, Math.Min(rows.Count - 1, focused < 0 ? 0 : focused + delta)), extend);
            }
        }

        void MoveColumn(int delta, bool wrap)
        {
            List<GridColumn> visible = Columns.Where(c => c.Visible).ToList();
            if (visible.Count == 0 || !PostEditor())
            {
                return;
            }
            int col = visible.IndexOf(FocusedColumn) + delta, row = focused;
            if (col < 0 || col >= visible.Count)
            {
                if (!wrap || row + Math.Sign(delta) < 0 || row + Math.Sign(delta) >= rows.Count)
                {
                    return;
                }
                col = delta > 0 ? 0 : visible.Count - 1;
                row += Math.Sign(delta);
            }
            FocusedColumn = visible[col];
            if (row != focused)
            {
                FocusedRowHandle = row;
            }
        }
        #endregion

        #region Editing
        public bool IsEditing { get { return editor != null; } }

        /// <summary>The value in the open editor (its text, or a check box's state), else the focused value.
        /// Setting it while an editor is open puts the value in the editor, as if typed.</summary>
        public object EditingValue
        {
            get
            {
                CheckBox check = editor as CheckBox;
                return editor == null ? FocusedValue : check != null ? (object)check.Checked : editor.Text;
            }
            set
            {
                if (editor is CheckBox)
                {
                    ((CheckBox)editor).Checked = value is bool && (bool)value;
                }
                else if (editor != null)
                {
                    editor.Text = ValueText(value);
                }
            }
        }

        bool CanEdit()
        {
            GridColumn c = FocusedColumn;
            return focusedRow != null && c != null && OptionsBehavior.Editable && c.OptionsColumn.AllowEdit
                && table.Columns.Contains(c.FieldName);
        }

        bool IsBoolColumn(GridColumn c)
        {
            return table != null && c != null && table.Columns.Contains(c.FieldName) && table.Columns[c.FieldName].DataType == typeof(bool);
        }

        /// <summary>Opens an editor over the focused cell, when the view, the column and the row allow it.</summary>
        public void ShowEditor()
        {
            if (editor != null || !CanEdit())
            {
                return;
            }
            object v = focusedRow[FocusedColumn.FieldName];
            if (IsBoolColumn(FocusedColumn))
            {
                editor = new CheckBox { Checked = v is bool && (bool)v, BackColor = SystemColors.Window, CheckAlign = ContentAlignment.MiddleCenter };
                editStart = ((CheckBox)editor).Checked;
            }
            else
            {
                TextBox box = new TextBox { BorderStyle = BorderStyle.FixedSingle, Text = ValueText(v) };
                box.KeyPress += delegate (object s, KeyPressEventArgs e) { RaiseKeyPress(e); };
                editor = box;
                editStart = box.Text;
            }
            editor.Leave += delegate { if (!posting) PostEditor(); };
            if (grid != null)
            {
                grid.Controls.Add(editor);
                PlaceEditor();
                if (grid.ContainsFocus)
                {
                    editor.Focus();
                }
            }
            if (editor is TextBox)
            {
                ((TextBox)editor).SelectAll();
            }
        }

        /// <summary>Closes the editor and drops what was typed.</summary>
        public void HideEditor()
        {
            Control ed = editor;
            if (ed == null)
            {
                return;
            }
            editor = null;
            bool hadFocus = ed.ContainsFocus;
            if (ed.Parent != null)
            {
                ed.Parent.Controls.Remove(ed);
            }
            ed.Dispose();
            if (hadFocus && grid != null)
            {
                grid.Focus();
            }
        }

        /// <summary>
        /// Posts a changed editor value: ValidatingEditor (the handler may change Value, refuse it or hide the editor),
        /// then the value goes to the DataRow and CellValueChanged is raised. False when the value is refused.
        /// </summary>
        public bool PostEditor()
        {
            Control ed = editor;
            if (ed == null || posting)
            {
                return true;
            }
            posting = true;
            try
            {
                object raw = EditingValue;
                if (Equals(raw, editStart))
                {
                    HideEditor();
                    return true;
                }
                GridColumn column = FocusedColumn;
                DataRow row = focusedRow;
                BaseContainerValidateEditorEventArgs e = new BaseContainerValidateEditorEventArgs(raw);
                ValidatingEditor?.Invoke(this, e);
                if (editor != ed)
                {
                    return true;
                }
                object value = null;
                if (!e.Valid || !TryConvert(e.Value, table.Columns[column.FieldName].DataType, out value))
                {
                    // A refused value only tints the open editor here and keeps it open.
                    // DevExpress also raises InvalidValueException, which by default shows an
                    // error message.
                    ed.BackColor = Color.MistyRose;
                    return false;
                }
                HideEditor();
                if (row.RowState != DataRowState.Deleted && row.RowState != DataRowState.Detached)
                {
                    row[column.FieldName] = value;
                    CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rows.IndexOf(row), column, value));
                }
                return true;
            }
            finally
            {
                posting = false;
            }
        }

        public bool UpdateCurrentRow()
        {
            return PostEditor();
        }

        static bool TryConvert(object raw, Type type, out object value)
        {
            value = raw ?? DBNull.Value;
            string text = raw as string;
            if (text != null && type != typeof(string) && text.Trim() == "")
            {
                value = DBNull.Value;
            }
            else if (value != DBNull.Value && !type.IsInstanceOfType(value))
            {
                try { value = Convert.ChangeType(text != null ? text.Trim() : value, type); }
                catch (Exception) { return false; }
            }
            return true;
        }

        void PlaceEditor()
        {
            int col = Columns.Where(c => c.Visible).ToList().IndexOf(FocusedColumn);
            if (editor != null && grid != null && col >= 0 && col < grid.ColumnCount && focused >= 0 && focused < grid.RowCount)
            {
                Rectangle r = grid.GetCellDisplayRectangle(col, focused, false);
                if (r.Width > 0)
                {
                    editor.Bounds = r;
                }
            }
        }
        #endregion

        #region Keys
        /// <summary>
        /// A key pressed in the grid or in its open editor: raises KeyDown, then (unless handled) moves or edits:
        /// Enter (next column with EnterMoveNextColumn, else post/open the editor), Up/Down, Tab, Left/Right when
        /// not editing, Escape (drop the editor), F2 (open the editor). Sets e.Handled when the key was used.
        /// </summary>
        protected virtual void OnKeyDown(KeyEventArgs e)
        {
            KeyDown?.Invoke(this, e);
            if (e.Handled || e.SuppressKeyPress)
            {
                e.Handled = true;
                return;
            }
            e.Handled = true;
            switch (e.KeyCode)
            {
                case Keys.Enter:
                    if (OptionsNavigation.EnterMoveNextColumn)
                    {
                        MoveColumn(1, true);
                    }
                    else if (IsEditing)
                    {
                        PostEditor();
                    }
                    else
                    {
                        ShowEditor();
                    }
                    break;
                case Keys.Escape:
                    e.Handled = IsEditing;
                    HideEditor();
                    break;
                case Keys.F2:
                    ShowEditor();
                    break;
                case Keys.Up:
                case Keys.Down:
                    MoveRow(e.KeyCode == Keys.Up ? -1 : 1, e.Shift);
                    break;
                case Keys.Tab:
                    MoveColumn(e.Shift ? -1 : 1, true);
                    break;
                case Keys.Left:
                case Keys.Right:
                    e.Handled = !IsEditing;
                    if (e.Handled)
                    {
                        MoveColumn(e.KeyCode == Keys.Left ? -1 : 1, false);
                    }
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }

        /// <summary>A character typed in the grid: raises KeyPress (and the GridControl's EditorKeyPress when an editor
        /// is open); unless handled, the character goes into the editor, opening it when closed.</summary>
        protected virtual void OnKeyPress(KeyPressEventArgs e)
        {
            if (RaiseKeyPress(e) || char.IsControl(e.KeyChar))
            {
                return;
            }
            ShowEditor();
            TextBox box = editor as TextBox;
            if (box != null)
            {
                box.SelectedText = e.KeyChar.ToString();
                e.Handled = true;
            }
        }

        bool RaiseKeyPress(KeyPressEventArgs e)
        {
            KeyPress?.Invoke(this, e);
            if (editor != null && GridControl != null)
            {
                GridControl.RaiseEditorKeyPress(e);
            }
            return e.Handled;
        }

        internal bool DoKeyDown(Keys keyData)
        {
            KeyEventArgs e = new KeyEventArgs(keyData);
            OnKeyDown(e);
            return e.Handled;
        }

        internal void DoKeyPress(KeyPressEventArgs e)
        {
            if (editor == null)
            {
                OnKeyPress(e);
            }
        }
        #endregion

        #region Display
        /// <summary>The back colour of a column's cells (empty: the grid's).</summary>
        protected virtual Color CellBackColor(GridColumn column)
        {
            return Color.Empty;
        }

        protected void LayoutChanged()
        {
            Sync();
        }

        void OptionsChanged()
        {
            if (!OptionsBehavior.Editable)
            {
                HideEditor();
            }
            Sync();
        }

        internal override void Attach(GridControl control)
        {
            ViewGrid g = (ViewGrid)control.Grid;
            if (grid == g)
            {
                return;
            }
            grid = g;
            grid.View = this;
            grid.CurrentCellChanged += delegate { InGrid(GridCellChanged); };
            grid.SelectionChanged += delegate
            {
                if (!syncing)
                {
                    selected = new HashSet<DataRow>(grid.SelectedRows.Cast<DataGridViewRow>().Where(r => r.Index < rows.Count).Select(r => rows[r.Index]));
                }
            };
            grid.CellClick += delegate (object s, DataGridViewCellEventArgs e)
            {
                InGrid(delegate
                {
                    if (e.RowIndex >= 0 && e.RowIndex == focused && editor == null)
                    {
                        ShowEditor();
                        if (editor is CheckBox)
                        {
                            EditingValue = !(bool)EditingValue;
                            PostEditor();
                        }
                    }
                });
            };
            // Mono does not move the current cell on a click in a row header (and raises no cell event for it): the
            // click focuses that row, keeping the selection the grid made
            grid.MouseClick += delegate (object s, MouseEventArgs e)
            {
                DataGridView.HitTestInfo hit = grid.HitTest(e.X, e.Y);
                if (hit.Type == DataGridViewHitTestType.RowHeader && hit.RowIndex != focused)
                {
                    InGrid(delegate { FocusRow(hit.RowIndex, true); });
                }
            };
            grid.Scroll += delegate { PlaceEditor(); PlaceFooter(); };
            grid.ColumnWidthChanged += delegate (object s, DataGridViewColumnEventArgs e)
            {
                if (!syncing && e.Column.Tag is GridColumn)
                {
                    ((GridColumn)e.Column.Tag).SetWidth(e.Column.Width);
                }
                PlaceEditor();
                PlaceFooter();
            };
            Sync();
        }

        void InGrid(Action action)
        {
            inGrid++;
            try { action(); }
            finally { inGrid--; }
        }

        void GridCellChanged()
        {
            DataGridViewCell cell = grid.CurrentCell;
            if (syncing || cell == null || cell.RowIndex >= rows.Count)
            {
                return;
            }
            GridColumn column = grid.Columns[cell.ColumnIndex].Tag as GridColumn;
            if (editor != null && (cell.RowIndex != focused || column != FocusedColumn) && !PostEditor())
            {
                HideEditor();
            }
            focusedColumn = column;
            int prev = focused;
            DataRow prevRow = focusedRow;
            focused = Math.Min(cell.RowIndex, rows.Count - 1);
            focusedRow = GetDataRow(focused);
            RaiseFocusChange(prev, prevRow);
        }

        /// <summary>Brings the DataGridView in line with the view; put off until the grid's own event is over.</summary>
        internal void Sync()
        {
            if (grid == null)
            {
                return;
            }
            if (inGrid > 0 || syncing)
            {
                if (!pending && grid.IsHandleCreated)
                {
                    pending = true;
                    grid.BeginInvoke(new Action(delegate { pending = false; Sync(); }));
                }
                return;
            }
            syncing = true;
            try { SyncGrid(); }
            catch (InvalidOperationException) { }
            catch (ArgumentException) { }
            finally { syncing = false; }
        }

        void SyncGrid()
        {
            foreach (GridColumn c in Columns)
            {
                c.View = this;
            }
            List<GridColumn> visible = Columns.Where(c => c.Visible).ToList();
            bool rebuild = grid.ColumnCount != visible.Count;
            for (int j = 0; !rebuild && j < visible.Count; j++)
            {
                rebuild = grid.Columns[j].Tag != visible[j] || grid.Columns[j] is DataGridViewCheckBoxColumn != IsBoolColumn(visible[j]);
            }
            if (rebuild)
            {
                grid.Rows.Clear();
                grid.Columns.Clear();
                foreach (GridColumn c in visible)
                {
                    DataGridViewColumn dc = IsBoolColumn(c) ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
                    dc.Name = c.FieldName;
                    dc.Tag = c;
                    // Sorting is turned off for every column, whatever
                    // OptionsCustomization.AllowSort says.
                    dc.SortMode = DataGridViewColumnSortMode.NotSortable;
                    grid.Columns.Add(dc);
                }
            }
            for (int j = 0; j < visible.Count; j++)
            {
                DataGridViewColumn dc = grid.Columns[j];
                dc.HeaderText = visible[j].Caption;
                dc.Width = visible[j].Width;
                dc.DefaultCellStyle.BackColor = CellBackColor(visible[j]);
            }
            if (visible.Count == 0)
            {
                grid.Rows.Clear();
            }
            else
            {
                if (grid.RowCount != rows.Count)
                {
                    grid.Rows.Clear();
                    if (rows.Count > 0)
                    {
                        grid.Rows.Add(rows.Count);
                    }
                }
                for (int i = 0; i < rows.Count; i++)
                {
                    for (int j = 0; j < visible.Count; j++)
                    {
                        object v = table.Columns.Contains(visible[j].FieldName) ? rows[i][visible[j].FieldName] : null;
                        grid.Rows[i].Cells[j].Value = grid.Columns[j] is DataGridViewCheckBoxColumn ? (object)(v is bool && (bool)v) : FormatValue(visible[j], v);
                    }
                }
                int col = visible.IndexOf(FocusedColumn);
                if (focused >= 0 && col >= 0 && (grid.CurrentCell == null || grid.CurrentCell.RowIndex != focused || grid.CurrentCell.ColumnIndex != col))
                {
                    grid.CurrentCell = grid[col, focused];
                }
                for (int i = 0; i < rows.Count; i++)
                {
                    grid.Rows[i].Selected = selected.Contains(rows[i]);
                }
            }
            grid.MultiSelect = OptionsSelection.MultiSelect;
            PlaceEditor();
            SyncFooter(visible);
        }

        void SyncFooter(List<GridColumn> visible)
        {
            Panel footer = GridControl.Footer;
            footer.Visible = OptionsView.ShowFooter;
            List<GridColumn> summed = visible.Where(c => c.SummaryItem.SummaryType != SummaryItemType.None).ToList();
            foreach (Control old in footer.Controls.Cast<Control>().Where(l => summed.All(c => "sum" + c.FieldName != l.Name)).ToList())
            {
                old.Dispose();
            }
            foreach (GridColumn c in summed)
            {
                Control label = footer.Controls["sum" + c.FieldName];
                if (label == null)
                {
                    label = new Label { Name = "sum" + c.FieldName, TextAlign = ContentAlignment.MiddleRight, BorderStyle = BorderStyle.FixedSingle };
                    footer.Controls.Add(label);
                }
                label.Text = Summary(c);
            }
            PlaceFooter();
        }

        void PlaceFooter()
        {
            if (grid == null)
            {
                return;
            }
            int x = (grid.RowHeadersVisible ? grid.RowHeadersWidth : 0) - grid.HorizontalScrollingOffset;
            foreach (DataGridViewColumn dc in grid.Columns)
            {
                Control label = GridControl.Footer.Controls["sum" + dc.Name];
                if (label != null)
                {
                    label.SetBounds(x, 1, dc.Width, 20);
                }
                x += dc.Width;
            }
        }

        /// <summary>The footer text of a column: the total of its values (Sum).</summary>
        string Summary(GridColumn c)
        {
            decimal sum = 0, d;
            foreach (DataRow r in rows)
            {
                if (table.Columns.Contains(c.FieldName) && decimal.TryParse(Convert.ToString(r[c.FieldName]), out d))
                {
                    sum += d;
                }
            }
            return sum.ToString("0.##");
        }
        #endregion
    }
}
