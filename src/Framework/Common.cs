/*
 * Shared conversion, data-table, editor-state and display helpers for bill forms. ConvertService
 * turns loosely typed cell and editor values into strings, dates, ints and bools, and returns
 * empty, DateTime.MinValue, 0 or false instead of throwing; the other helpers compare values
 * through it. GenericCommon works on DataTables and control trees, and its RequiredControls table
 * maps required editors to the captions that ValidatControls reports. LanguageManager and
 * PropertisManager read texts and per-user column widths from the server through Agent.Generic, so
 * they need a connected Agent.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Torvoza.Core;
using Torvoza.Eip;

namespace Torvoza.Common
{
    /// <summary>
    /// 类型转换：null、DBNull 与无法识别的值得到空串、DateTime.MinValue、0、false
    /// </summary>
    public static class ConvertService
    {
        public static string ConvertToString(object value)
        {
            // This is the common comparison form across these helpers: null and DBNull both become
            // an empty string.
            return value == null || value is DBNull ? "" : value.ToString();
        }

        public static DateTime ConvertToDateTime(object value)
        {
            // A boxed DateTime is returned as it is; other values are parsed as trimmed text in
            // the current culture, and text that cannot be parsed gives DateTime.MinValue.
            if (value is DateTime)
            {
                return (DateTime)value;
            }
            DateTime result;
            return DateTime.TryParse(ConvertToString(value).Trim(), out result) ? result : DateTime.MinValue;
        }

        public static int ConvertToInt(object value)
        {
            decimal d;
            if (!TryDecimal(value, out d))
            {
                return 0;
            }
            // Truncates toward zero: 12.9 gives 12, and -3.7 gives -3.
            d = decimal.Truncate(d);
            // Values outside the int range give 0 instead of overflowing; for example, 3000000000
            // gives 0.
            return d > int.MaxValue || d < int.MinValue ? 0 : (int)d;
        }

        public static bool ConvertToBool(object value)
        {
            bool b;
            // The text 'true' or 'False', in any case, is parsed first; anything else falls
            // through to the number test, so '1' is true while '0' and 'yes' are false.
            if (bool.TryParse(ConvertToString(value).Trim(), out b))
            {
                return b;
            }
            decimal d;
            return TryDecimal(value, out d) && d != 0;
        }

        private static bool TryDecimal(object value, out decimal result)
        {
            result = 0;
            if (value == null || value is DBNull)
            {
                return false;
            }
            if (value is string || !(value is IConvertible))
            {
                // Strings and non-IConvertible objects are parsed as text in the invariant
                // culture, with exponents and thousands separators allowed, so '1,234.5' gives
                // 1234.5 and '1e3' gives 1000.
                return decimal.TryParse(value.ToString().Trim(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result);
            }
            try
            {
                // Other IConvertible values go through Convert.ToDecimal: a bool gives 1 or 0,
                // while a DateTime, or a double outside decimal's range, throws and ends up as
                // false.
                result = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public static class GenericCommon
    {
        //必录控件及其标题（由 Validator.ItemAddStar 登记，控件释放后自动失效）
        internal static readonly ConditionalWeakTable<Control, string> RequiredControls = new ConditionalWeakTable<Control, string>();

        public static bool IsHasRow(DataTable dt)
        {
            return dt != null && dt.Rows.Count > 0;
        }

        /// <summary>
        /// 取出勾选列为真的行（结构相同的新表）
        /// </summary>
        public static DataTable GetDataTableSelectData(DataTable dt, string selectField)
        {
            if (dt == null)
            {
                return new DataTable();
            }
            // Clone copies only the schema, so the result has the same columns even when no row is
            // selected.
            DataTable result = dt.Clone();
            if (!dt.Columns.Contains(selectField))
            {
                // Without the tick column, no row counts as selected.
                return result;
            }
            foreach (DataRow row in dt.Rows)
            {
                // Deleted rows are skipped because reading their current values throws. The tick
                // value goes through ConvertToBool, so 1 or 'true' also count as selected.
                if (row.RowState != DataRowState.Deleted && ConvertService.ConvertToBool(row[selectField]))
                {
                    // ImportRow copies both the values and the row state, so a Modified row stays
                    // Modified in the result.
                    result.ImportRow(row);
                }
            }
            return result;
        }

        /// <summary>
        /// 按列名把 source 的值复制到 target（两者都有的列）
        /// </summary>
        public static void CopyDataRow(DataRow target, DataRow source)
        {
            foreach (DataColumn column in target.Table.Columns)
            {
                // Read-only and expression columns are skipped because assigning to them throws.
                // Source columns are looked up by name, so the two tables may order their columns
                // differently.
                if (!column.ReadOnly && column.Expression == "" && source.Table.Columns.Contains(column.ColumnName))
                {
                    target[column] = source[column.ColumnName];
                }
            }
        }

        /// <summary>
        /// 全角转半角（含全角空格）
        /// </summary>
        public static string ConvertSBCCaseToDBCCase(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return "";
            }
            StringBuilder sb = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (c == '\u3000')
                {
                    sb.Append(' ');
                }
                else if (c >= '\uFF01' && c <= '\uFF5E')
                {
                    // Full-width characters U+FF01 to U+FF5E lie 0xFEE0 above ASCII 0x21 to 0x7E;
                    // for example, U+FF21 minus 0xFEE0 is 0x41, which is 'A'.
                    sb.Append((char)(c - 0xFEE0));
                }
                else
                {
                    // Everything else passes through unchanged, including full-width characters
                    // outside that block.
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 打开的编辑器中的值与单元格的值不同
        /// </summary>
        public static bool GridViewIsCellModified(GridView view)
        {
            if (view == null || view.FocusedColumn == null)
            {
                return false;
            }
            object cellValue = view.GetRowCellValue(view.FocusedRowHandle, view.FocusedColumn.FieldName);
            object editValue = view.EditingValue;
            if (cellValue == null || cellValue is DBNull || editValue == null || editValue is DBNull)
            {
                // When either side is empty, both are compared as strings, so a null editor value
                // over a DBNull cell counts as unchanged.
                return ConvertService.ConvertToString(editValue) != ConvertService.ConvertToString(cellValue);
            }
            //编辑器中是文本时，按单元格的类型比较（如日期、数字）
            if (editValue is string && !(cellValue is string))
            {
                try
                {
                    // Example: editor text '5' over an int cell holding 5 converts to 5 and counts
                    // as unchanged. Text that cannot be converted, such as 'abc' over a date cell,
                    // counts as modified.
                    editValue = Convert.ChangeType(editValue, cellValue.GetType());
                }
                catch (Exception)
                {
                    return true;
                }
            }
            // Equals on boxed values also compares their types, so an int 5 and a decimal 5 count
            // as different.
            return !Equals(editValue, cellValue);
        }

        /// <summary>
        /// 编辑状态下编辑器可写，浏览状态只读；except 中的控件不处理
        /// </summary>
        public static void SetControlStatus(Control.ControlCollection controls, bool edit, Control[] except)
        {
            foreach (Control control in controls)
            {
                // Skipping a container also skips every control inside it.
                if (except != null && Array.IndexOf(except, control) >= 0)
                {
                    continue;
                }
                BaseEdit editor = control as BaseEdit;
                if (editor != null)
                {
                    // The search does not go inside editors; other controls that have children are
                    // walked recursively.
                    editor.Properties.ReadOnly = !edit;
                }
                else if (control.HasChildren)
                {
                    SetControlStatus(control.Controls, edit, except);
                }
            }
        }

        /// <summary>
        /// 必录控件必须有值，否则提示并定位到该控件
        /// </summary>
        public static bool ValidatControls(Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                string caption;
                // A registered control is checked only by its own value; only unregistered
                // controls are searched for children.
                if (RequiredControls.TryGetValue(control, out caption))
                {
                    BaseEdit editor = control as BaseEdit;
                    // Editors are read through EditValue so that a null value counts as empty;
                    // other controls are read through Text.
                    string value = editor != null ? ConvertService.ConvertToString(editor.EditValue) : control.Text;
                    if (value.Trim() == "")
                    {
                        // The check stops at the first empty control in depth-first order, so each
                        // call shows at most one message.
                        BusinessCommon.ShowMessage(caption + "不能为空！", "");
                        control.Focus();
                        return false;
                    }
                }
                else if (control.HasChildren && !ValidatControls(control.Controls))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 单据明细表格的默认设置（是否可编辑由窗体的编辑状态决定，这里不改）
        /// </summary>
        public static void SetBillGridView(GridView view)
        {
            view.OptionsView.ShowGroupPanel = false;
            view.OptionsCustomization.AllowGroup = false;
            // Enter moves to the next column instead of the next row, and the editor opens on the
            // first click.
            view.OptionsNavigation.EnterMoveNextColumn = true;
            view.OptionsBehavior.EditorShowMode = EditorShowMode.Click;
        }
    }

    /// <summary>
    /// 多语言文本：服务器语言表中的文本，没有时用默认值，再没有用 ID
    /// </summary>
    public static class LanguageManager
    {
        public static string GetLanguage(string moduleId, string id)
        {
            return GetLanguage(moduleId, id, "");
        }

        public static string GetLanguage(string moduleId, string id, string defaultText)
        {
            // An empty id skips the server lookup; a null moduleId is sent as an empty string.
            if (!string.IsNullOrEmpty(id))
            {
                string text = Agent.Generic.GetLanguage(moduleId ?? "", id);
                if (!string.IsNullOrEmpty(text))
                {
                    return text;
                }
            }
            // Example: id 'Message' with no server text and the default '提示' returns '提示'; with no
            // default, it returns 'Message'.
            return string.IsNullOrEmpty(defaultText) ? (id ?? "") : defaultText;
        }

        /// <summary>
        /// 按字典设置列标题；hideOthers 为真时隐藏字典外的列（字典内列的显示与否不改）
        /// </summary>
        public static void GridViewSetCaption(GridView view, string moduleId, Dictionary<string, string> captions, bool hideOthers)
        {
            foreach (GridColumn column in view.Columns)
            {
                string caption;
                // The dictionary value is only the fallback; a server text for this module and
                // field name takes precedence.
                if (captions != null && captions.TryGetValue(column.FieldName, out caption))
                {
                    column.Caption = GetLanguage(moduleId, column.FieldName, caption);
                }
                else if (hideOthers)
                {
                    // Columns hidden here are never made visible again by this method.
                    column.Visible = false;
                }
            }
        }
    }

    /// <summary>
    /// 用户的表格布局（服务器保存的“列名:宽度;…”）
    /// </summary>
    public static class PropertisManager
    {
        public static void GetGridViewPropertis(string formName, string userId, GridView view, string viewName)
        {
            // Example: the layout 'GoodsID:80;GoodsName:200' sets the widths of those two columns.
            string layout = Agent.Generic.GetGridLayout(formName, userId, viewName);
            if (string.IsNullOrEmpty(layout))
            {
                return;
            }
            foreach (string part in layout.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] pair = part.Split(':');
                // Parts without exactly one colon, unknown column names and widths that are not
                // positive are ignored, so 'A:1:2' or 'B:0' changes nothing.
                GridColumn column = pair.Length == 2 ? view.Columns[pair[0].Trim()] : null;
                int width = pair.Length == 2 ? ConvertService.ConvertToInt(pair[1]) : 0;
                if (column != null && width > 0)
                {
                    column.Width = width;
                }
            }
        }
    }

    public static class ExceptionHelper
    {
        /// <summary>
        /// 显示错误信息（detail 为异常全文，含调用堆栈，不放进提示框）
        /// </summary>
        public static void ShowMessage(string text, string caption, string detail)
        {
            // Only the text reaches the dialog, and the caption defaults to '错误'.
            XtraMessageBox.Show(text, string.IsNullOrEmpty(caption) ? "错误" : caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}

namespace Regent.Common
{
    public static class Utility
    {
        public static void ShowMessage(string text, string caption)
        {
            // Same as BusinessCommon.ShowMessage, except that the default caption is the literal
            // '提示' instead of a language-table lookup.
            XtraMessageBox.Show(text, string.IsNullOrEmpty(caption) ? "提示" : caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
