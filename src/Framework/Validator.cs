/*
 * Client-side checks run before a bill is saved or posted. ItemAddStar takes a module's registered
 * required controls, puts a star on the label to the left of each one in its TableLayoutPanel, and
 * registers each control with its caption in GenericCommon.RequiredControls. ValidateForSave
 * requires a bill date and, when posting or updating, defers to BusinessCommon.BillCheckIsPosed.
 * ValidatorParameters carries the values these checks read.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Torvoza.Common;
using Torvoza.Core;

namespace Torvoza.Eip
{
    public enum ValidatorType
    {
        Save,
        SavePost
    }

    /// <summary>
    /// 保存、审核前验证用的参数
    /// </summary>
    public class ValidatorParameters
    {
        public string ModuleID { get; set; }
        public Form Form { get; set; }
        public DataSet DsMain { get; set; }
        public string LanguageModuleID { get; set; }
        public string BillDateControlName { get; set; }
        public ValidatorType ValidatorType { get; set; }
        public string BillIDField { get; set; }
        public string BillID { get; set; }
        public string MainTable { get; set; }
        public bool IsJzModify { get; set; }
        public EditStatus CurrentEditStatus { get; set; }
    }

    public static class Validator
    {
        /// <summary>
        /// 模块的必录栏位（服务器登记的控件名与标题）：标签前加“*”，并登记给 GenericCommon.ValidatControls 检查
        /// </summary>
        public static void ItemAddStar(string moduleID, Form form)
        {
            DataTable fields = Agent.Generic.GetRequiredFields(moduleID);
            if (fields == null)
            {
                // A null result leaves every control unmarked.
                return;
            }
            foreach (DataRow row in fields.Rows)
            {
                // Find searches all nested controls by name, so a name that matches several
                // controls marks each of them.
                foreach (Control control in form.Controls.Find(ConvertService.ConvertToString(row["ControlName"]), true))
                {
                    Label label = FindLabel(control);
                    // The StartsWith check keeps the star from doubling when this runs again on
                    // the same form.
                    if (label != null && !label.Text.StartsWith("*"))
                    {
                        label.Text = "*" + label.Text;
                    }
                    // Remove followed by Add re-registers the control with the current caption.
                    GenericCommon.RequiredControls.Remove(control);
                    GenericCommon.RequiredControls.Add(control, ConvertService.ConvertToString(row["Caption"]).Trim());
                }
            }
        }

        /// <summary>
        /// 单据日期必须有值；审核或修改的单据不能已审核
        /// </summary>
        public static bool ValidateForSave(ValidatorParameters p, DataTable dtMain)
        {
            // Only the first row is checked, and only when the table has rows. An empty table
            // passes this step.
            if (GenericCommon.IsHasRow(dtMain) && !HasBillDate(p, dtMain))
            {
                BusinessCommon.ShowMessage("单据日期不能为空！", "");
                return false;
            }
            // Posting, or updating an existing bill, also needs the posted-state check. Saving a
            // new bill does not.
            if (p.ValidatorType == ValidatorType.SavePost || p.CurrentEditStatus == EditStatus.Update)
            {
                return BusinessCommon.BillCheckIsPosed(p.MainTable, p.BillIDField, p.BillID, false);
            }
            return true;
        }

        //单据日期在 主表_Date 列（日期控件绑定的列）
        private static bool HasBillDate(ValidatorParameters p, DataTable dtMain)
        {
            // The date counts as missing when it converts to DateTime.MinValue. For example, with
            // MainTable set to Bill, the column read is Bill_Date.
            return ConvertService.ConvertToDateTime(dtMain.Rows[0][p.MainTable + "_Date"]) != System.DateTime.MinValue;
        }

        //同一 TableLayoutPanel 行中左边一列的标签
        private static Label FindLabel(Control control)
        {
            TableLayoutPanel panel = control.Parent as TableLayoutPanel;
            if (panel == null)
            {
                return null;
            }
            TableLayoutPanelCellPosition position = CellOf(panel, control);
            // Returns null when no label sits directly to the left in the same row.
            return panel.Controls.OfType<Label>().FirstOrDefault(l =>
            {
                TableLayoutPanelCellPosition p = CellOf(panel, l);
                return p.Row == position.Row && p.Column == position.Column - 1;
            });
        }

        private static TableLayoutPanelCellPosition CellOf(TableLayoutPanel panel, Control control)
        {
            TableLayoutPanelCellPosition position = panel.GetCellPosition(control);
            // GetCellPosition gives -1 for a control that has no explicit cell.
            // GetPositionFromControl gives the cell where the layout actually placed it.
            return position.Column < 0 || position.Row < 0 ? panel.GetPositionFromControl(control) : position;
        }
    }
}
