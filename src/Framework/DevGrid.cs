/*
 * A GridView subclass for bill detail grids that adds keyboard row handling and display tweaks on
 * top of the standard view. OnKeyDown turns Ctrl+Delete into DeleteRows and Down on the last row
 * into NewRow; each works only while the view is editable and the matching Allow flag is set.
 * DeleteRows runs the confirmation, the BeforeDeleteRow veto, the deletion and AfterDeleteRow, in
 * that order. FormatValue and CellBackColor are rendering overrides switched by DisplayZeros and
 * AllowSetEditColumnColor, whose setters call LayoutChanged so the change is redrawn at once.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace Torvoza.Controls
{
    /// <summary>The bill grid control of the framework.</summary>
    public class DevGridControl : GridControl
    {
    }

    /// <summary>
    /// The bill grid view: Down on the last row adds a row, Ctrl+Delete deletes the selected rows (after a
    /// question), zeros may show blank and editable columns may be tinted.
    /// </summary>
    public class DevGridView : GridView
    {
        bool displayZeros = true, allowSetEditColumnColor;

        public delegate bool OnBeforeDeleteRowEventHander(int rowHandle);
        public delegate bool OnAfterDeleteRowEventHander(int rowHandle);

        /// <summary>Raised before Ctrl+Delete deletes the selected rows; false stops the delete.</summary>
        public event OnBeforeDeleteRowEventHander BeforeDeleteRow;
        public event OnAfterDeleteRowEventHander AfterDeleteRow;

        public bool AllowAddRow { get; set; }
        public bool AllowDeleteRow { get; set; }
        public bool ShowDeleteMessage { get; set; }

        public bool DisplayZeros
        {
            get { return displayZeros; }
            set { displayZeros = value; LayoutChanged(); }
        }

        public bool AllowSetEditColumnColor
        {
            get { return allowSetEditColumnColor; }
            set { allowSetEditColumnColor = value; LayoutChanged(); }
        }

        /// <summary>Adds a row to the data source, focuses it and raises InitNewRow.</summary>
        public void NewRow()
        {
            // Any pending editor value must be posted first; if posting fails, no row is added.
            if (!PostEditor())
            {
                return;
            }
            int rowHandle = AppendRow();
            // If AppendRow returns no valid handle, nothing is focused or initialised.
            if (rowHandle == GridControl.InvalidRowHandle)
            {
                return;
            }
            FocusedRowHandle = rowHandle;
            RaiseInitNewRow(rowHandle);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete && e.Control && AllowDeleteRow && OptionsBehavior.Editable)
            {
                // Marking the key as handled keeps the base view from also acting on Delete.
                e.Handled = true;
                DeleteRows();
                return;
            }
            // Because && stops at the first false operand, PostEditor runs only when the earlier
            // conditions hold; if IsBlank returns true for the focused row, no row is added.
            if (e.KeyData == Keys.Down && AllowAddRow && OptionsBehavior.Editable && FocusedRowHandle == RowCount - 1
                && PostEditor() && !IsBlank(GetFocusedDataRow()))
            {
                e.Handled = true;
                NewRow();
                return;
            }
            base.OnKeyDown(e);
        }

        void DeleteRows()
        {
            if (GetSelectedRows().Length == 0)
            {
                return;
            }
            if (ShowDeleteMessage && XtraMessageBox.Show("是否删除选中的行？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            // The focused handle is read before the deletion, because deleting moves the focus.
            // Both events receive this single handle, not the whole selection.
            int rowHandle = FocusedRowHandle;
            // With several handlers attached, only the last handler's return value decides.
            if (BeforeDeleteRow != null && !BeforeDeleteRow(rowHandle))
            {
                return;
            }
            DeleteSelectedRows();
            AfterDeleteRow?.Invoke(rowHandle);
        }

        protected override string FormatValue(GridColumn column, object value)
        {
            if (!displayZeros && value != null)
            {
                TypeCode code = Type.GetTypeCode(value.GetType());
                // TypeCode SByte through Decimal covers only the numeric types, so bools, chars
                // and dates always show. For example, 0m and 0.0 show as blank, while 0.5 does
                // not.
                if (code >= TypeCode.SByte && code <= TypeCode.Decimal && Convert.ToDouble(value) == 0)
                {
                    return "";
                }
            }
            return base.FormatValue(column, value);
        }

        protected override Color CellBackColor(GridColumn column)
        {
            Color color = base.CellBackColor(column);
            // Only cells that get no colour from the base view are tinted, and only in editable
            // columns of an editable view.
            if (color.IsEmpty && allowSetEditColumnColor && OptionsBehavior.Editable && column.OptionsColumn.AllowEdit)
            {
                return Color.LightYellow;
            }
            return color;
        }
    }
}
