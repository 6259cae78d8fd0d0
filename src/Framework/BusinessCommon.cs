/*
 * Static helpers that bill forms call for message boxes, operation logging, finding or removing
 * list rows by a field value, checking a bill's posted state on the server, trimming exception
 * text, and setting toolbar permissions. Every server question goes through Agent.Generic, so
 * Agent.Connect must have run first or the Agent getter throws. FindRow compares cell values as
 * strings through ConvertService, so a numeric id matches its text form. BillGridViewControler
 * keeps a bill list read-only except for its Select tick column, and applies that rule again
 * whenever the grid's data source changes.
 */
using System.Data;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using Torvoza.Common;
using Torvoza.Controls;
using Torvoza.Core;

namespace Torvoza.Eip
{
    /// <summary>
    /// 单据业务公用方法（GetSheetData 在 Import.cs 中）
    /// </summary>
    public static partial class BusinessCommon
    {
        public static void ShowMessage(string text, string caption)
        {
            if (string.IsNullOrEmpty(caption))
            {
                // An empty or null caption falls back to the language table entry Common/Message,
                // then to the literal default.
                caption = LanguageManager.GetLanguage("Common", "Message", "提示");
            }
            XtraMessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// 写操作日志（操作人为当前登录用户）
        /// </summary>
        public static void RecordOperateLogData(short logType, string fileName, string moduleName, string operate, string billId, string remark)
        {
            // The user comes from GlobalObject.UserID rather than from a parameter.
            Agent.Generic.WriteOperateLog(GlobalObject.UserID, fileName, moduleName, operate, billId, remark);
        }

        /// <summary>
        /// 定位到 field 列等于 value 的行
        /// </summary>
        public static void SetGirdViewFocusRow(GridView view, string field, object value)
        {
            int rowHandle = FindRow(view, field, value);
            // When no row matches, the focus stays where it was.
            if (rowHandle >= 0)
            {
                view.FocusedRowHandle = rowHandle;
            }
        }

        /// <summary>
        /// 从列表数据中删除 field 列等于 value 的行
        /// </summary>
        public static void DeleteListRow(GridView view, string field, object value)
        {
            DataRow row = view.GetDataRow(FindRow(view, field, value));
            if (row != null)
            {
                // Rows.Remove drops the row outright instead of marking it Deleted, so the list
                // keeps no pending change for it.
                row.Table.Rows.Remove(row);
            }
        }

        /// <summary>
        /// 单据的审核状态等于 posted 时返回 true，否则提示并返回 false
        /// </summary>
        public static bool BillCheckIsPosed(string table, string idField, string id, bool posted)
        {
            // A missing bill fails first, so the posted check below only runs for bills that
            // exist.
            if (!Agent.Generic.BillExists(table, id))
            {
                ShowMessage(string.Format("单据[{0}]不存在", id), "");
                return false;
            }
            bool isPosted = Agent.Generic.IsPosted(table, idField, id);
            // Example: posted=false asks for an unposted bill; if the server reports it as posted,
            // the first message is shown and false is returned.
            if (isPosted == posted)
            {
                return true;
            }
            ShowMessage(isPosted ? "单据已审核，不能进行此操作！" : "单据未审核，不能进行此操作！", "");
            return false;
        }

        /// <summary>
        /// 去掉异常的包装（类型名前缀、内部异常箭头、调用堆栈），只留信息本身
        /// </summary>
        public static string GetExceptionMessage(string message)
        {
            if (string.IsNullOrEmpty(message))
            {
                return "";
            }
            // Cuts at the first stack-trace line, which starts with 'at ', '在 ' or '--- '.
            // Example: 'System.InvalidOperationException: A ---> System.Exception: B\r\n   at X'
            // keeps only its first line.
            string text = Regex.Split(message, @"\r?\n\s*(at |在 |--- )")[0];
            // Keeps only the innermost exception's text after the last '--->'; in the example this
            // is ' System.Exception: B'.
            int arrow = text.LastIndexOf("--->");
            if (arrow >= 0)
            {
                text = text.Substring(arrow + 4);
            }
            // Strips one leading type name that ends in 'Exception:', so the example returns 'B'.
            return Regex.Replace(text, @"^\s*[\w.]*Exception:\s*", "").Trim();
        }

        private static int FindRow(GridView view, string field, object value)
        {
            // Both sides are compared as strings, so null and DBNull cells match an empty value.
            string text = ConvertService.ConvertToString(value);
            for (int i = 0; i < view.RowCount; i++)
            {
                if (ConvertService.ConvertToString(view.GetRowCellValue(i, field)) == text)
                {
                    return i;
                }
            }
            // Returned when no row matches; SetGirdViewFocusRow checks for a negative handle
            // before using it.
            return GridControl.InvalidRowHandle;
        }
    }

    public static class BusinessControlComm
    {
        /// <summary>
        /// 批量审核前检查单据：单据已不存在时返回 false 与错误信息
        /// </summary>
        public static bool OpenMultiplePostOperatForm(string table, string id, out string err)
        {
            // Unlike BillCheckIsPosed, this shows no message; the text goes back through err so
            // the caller can collect it.
            if (!Agent.Generic.BillExists(table, id))
            {
                err = string.Format("单据[{0}]不存在", id);
                return false;
            }
            err = "";
            return true;
        }
    }

    public static class AccessRightManager
    {
        /// <summary>
        /// 当前登录用户是否有该权限
        /// </summary>
        public static bool IsHaveRight(string rightId)
        {
            // The server is asked on every call for the logged-in user; nothing is cached here.
            return Agent.Generic.HasRight(GlobalObject.UserID, rightId);
        }

        /// <summary>
        /// 工具栏按钮 X 需要权限 模块ID+X（如 LuckyBagRulePost）；撤消只结束已允许的编辑，不受权限限制
        /// （模块ID+Cancel 是单据“取消”的权限）
        /// </summary>
        public static void SetAccessRight(ToolbarManager barManager, string moduleID)
        {
            // The right ID is the module ID followed by the enum member's name, because string
            // concatenation calls ToString on the value.
            foreach (ToolbarItems item in System.Enum.GetValues(typeof(ToolbarItems)))
            {
                // Items that are not on this toolbar are skipped, and Cancel is never restricted
                // here.
                if (barManager.GetBarItem(item) != null && item != ToolbarItems.Cancel)
                {
                    barManager.SetBarItemAccessRight(item, IsHaveRight(moduleID + item));
                }
            }
        }
    }

    /// <summary>
    /// 单据列表表格：只有勾选列(Select)可编辑
    /// </summary>
    public class BillGridViewControler
    {
        private GridView _BillListView;

        public GridView BillListView
        {
            get { return _BillListView; }
            set
            {
                // The field is set before the null check, so assigning null clears the stored
                // view.
                _BillListView = value;
                if (value == null)
                {
                    return;
                }
                SetListEditable(value);
                //列表每次查询重建列，数据源变更后再设一次
                if (value.GridControl != null)
                {
                    // The lambda captures the view being assigned, so it keeps applying to that
                    // view even after the property changes.
                    value.GridControl.DataSourceChanged += (s, e) => SetListEditable(value);
                }
            }
        }

        private static void SetListEditable(GridView view)
        {
            view.OptionsBehavior.Editable = true;
            foreach (GridColumn column in view.Columns)
            {
                // Every column except Select is locked, including columns that a later query adds.
                column.OptionsColumn.AllowEdit = column.FieldName == "Select";
            }
        }
    }
}
