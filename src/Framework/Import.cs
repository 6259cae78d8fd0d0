/*
 * Reads Excel workbooks through NPOI for batch import of bills. Workbooks opens a file, formats
 * cell text and reads a sheet's header row. BillBatchImportForm lets the user pick a file and
 * sheet and lists the selected ImportFields in OrderIndex order. On OK it accepts a sheet only
 * when its header starts with exactly those names, and it then exposes FileName and SheetName.
 * BusinessCommon.GetSheetData turns a sheet into a DataTable of strings, and FormImportError shows
 * the rows that could not be imported.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NPOI.SS.UserModel;
using Torvoza.Eip.BillExchange;
using Torvoza.Eip.Controls;

namespace Torvoza.Eip.BillExchange
{
    /// <summary>导入文件要求的一列。</summary>
    public class ImportField
    {
        public string FieldName { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// This is the sort key for the required column order. Ties keep their list order, because
        /// OrderBy is stable.
        /// </summary>
        public int OrderIndex { get; set; }
        /// <summary>
        /// This only decides whether the list shows a star after the field. The header check in
        /// CheckFile does not read it.
        /// </summary>
        public bool AllowEmpty { get; set; }
        /// <summary>
        /// Only fields with Select set are required in the sheet and shown in the list. All other
        /// fields are ignored.
        /// </summary>
        public bool Select { get; set; }
    }

    /// <summary>NPOI reading: the file is opened read-only and shared, and released once loaded.</summary>
    internal static class Workbooks
    {
        public static IWorkbook Open(string file)
        {
            // FileShare.ReadWrite lets the file be read even while another process has it open for
            // writing.
            using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // WorkbookFactory.Create detects the .xls or .xlsx format from the stream's
                // content.
                return WorkbookFactory.Create(stream);
            }
        }

        /// <summary>
        /// Returns the text as the cell displays it, with number formats applied and formulas
        /// evaluated. A missing cell gives an empty string. If formatting or evaluation throws, it
        /// falls back to the cell's ToString.
        /// </summary>
        public static string CellText(ICell cell, DataFormatter formatter, IFormulaEvaluator evaluator)
        {
            if (cell == null)
            {
                return "";
            }
            try
            {
                return formatter.FormatCellValue(cell, evaluator);
            }
            catch (Exception)
            {
                return cell.ToString();
            }
        }

        /// <summary>The header row (the sheet's first row): trimmed texts, trailing blanks dropped.</summary>
        public static List<string> Header(ISheet sheet, DataFormatter formatter, IFormulaEvaluator evaluator)
        {
            List<string> names = new List<string>();
            // FirstRowNum is the first defined row, so blank rows above the header are skipped. An
            // empty sheet, or a null row, leaves the list empty.
            IRow row = sheet.PhysicalNumberOfRows == 0 ? null : sheet.GetRow(sheet.FirstRowNum);
            // LastCellNum is one past the last cell index, so gaps inside the row become empty
            // names and later columns keep their positions.
            for (int i = 0; row != null && i < row.LastCellNum; i++)
            {
                names.Add(CellText(row.GetCell(i), formatter, evaluator).Trim());
            }
            // Example: cells A, B, blank, C, blank give A, B, an empty name, C. Only trailing
            // blanks are dropped.
            while (names.Count > 0 && names[names.Count - 1] == "")
            {
                names.RemoveAt(names.Count - 1);
            }
            return names;
        }
    }

    /// <summary>批量导入：选择 Excel 文件及工作表；确定时工作表首行须依次为 ImportFields 的列名。</summary>
    public class BillBatchImportForm : Form
    {
        private readonly ListBox lstFields;
        private readonly TextBox txtFile;
        private readonly ComboBox cboSheet;
        private List<ImportField> importFields = new List<ImportField>();
        /// <summary>
        /// Holds the trimmed path whose sheets are currently in cboSheet. Repeated TextChanged
        /// events for the same path therefore do not reopen the file.
        /// </summary>
        private string sheetsOf;
        /// <summary>
        /// Holds the message from the last failed workbook load, which CheckFile appends to its
        /// error. It is reset to null before each new attempt.
        /// </summary>
        private string loadError;

        public BillBatchImportForm(string moduleID, string title, bool flag)
        {
            DialogParts.SetUp(this, title, 460, 300);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            Label lblFields = new Label { Name = "lblFields", Text = "工作表第一行须依次为以下列（* 为必填）：", AutoSize = true, Location = new Point(12, 10) };
            lstFields = new ListBox { Name = "lstFields", Location = new Point(12, 30), Size = new Size(436, 130), IntegralHeight = false };
            Label lblFile = new Label { Name = "lblFile", Text = "导入文件：", AutoSize = true, Location = new Point(12, 175) };
            txtFile = new TextBox { Name = "txtFile", Location = new Point(90, 171), Width = 272 };
            Button btnBrowse = new Button { Name = "btnBrowse", Text = "浏览...", Location = new Point(368, 170), Size = new Size(80, 25) };
            Label lblSheet = new Label { Name = "lblSheet", Text = "工作表：", AutoSize = true, Location = new Point(12, 210) };
            cboSheet = new ComboBox { Name = "cboSheet", Location = new Point(90, 206), Width = 272, DropDownStyle = ComboBoxStyle.DropDownList };
            // DialogResult.None keeps the button from closing the dialog by itself. BtnOK_Click
            // sets OK only after CheckFile passes.
            Button btnOK = DialogParts.NewButton("btnOK", "确定", DialogResult.None);
            Button btnCancel = DialogParts.NewButton("btnCancel", "取消", DialogResult.Cancel);
            Controls.AddRange(new Control[] { lblFields, lstFields, lblFile, txtFile, btnBrowse, lblSheet, cboSheet });
            Controls.Add(DialogParts.ButtonPanel(this, btnOK, btnCancel));
            CancelButton = btnCancel;

            btnBrowse.Click += BtnBrowse_Click;
            // Every change to the path, whether typed or set from the browse dialog, asks for the
            // sheet list. LoadSheets does nothing when the path has not changed.
            txtFile.TextChanged += (s, e) => LoadSheets(false);
            btnOK.Click += BtnOK_Click;
        }

        /// <summary>要求的列（Select 为真的列，按 OrderIndex 排列）。</summary>
        public List<ImportField> ImportFields
        {
            get { return importFields; }
            set
            {
                // A null value becomes an empty list, so RequiredFields can always enumerate it.
                importFields = value ?? new List<ImportField>();
                lstFields.Items.Clear();
                foreach (ImportField field in RequiredFields())
                {
                    // Items.Count + 1 numbers the lines from 1 as they are added. For example, a
                    // required field Code with a remark shows as "1. Code *", followed by the
                    // remark in brackets.
                    lstFields.Items.Add(string.Format("{0}. {1}{2}{3}", lstFields.Items.Count + 1, field.FieldName,
                        field.AllowEmpty ? "" : " *", string.IsNullOrEmpty(field.Remark) ? "" : "（" + field.Remark + "）"));
                }
            }
        }

        public string FileName { get; private set; }

        public string SheetName { get; private set; }

        private List<ImportField> RequiredFields()
        {
            // Null entries are skipped. This order is used both for the displayed list and for the
            // header order that CheckFile demands.
            return importFields.Where(f => f != null && f.Select).OrderBy(f => f.OrderIndex).ToList();
        }

        private void BtnBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = "选择导入文件";
                dialog.Filter = "Excel 文件(*.xls;*.xlsx)|*.xls;*.xlsx|所有文件(*.*)|*.*";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    txtFile.Text = dialog.FileName;
                }
            }
        }

        /// <summary>Fills cboSheet with the workbook's sheet names once per file; false when it cannot.</summary>
        private bool LoadSheets(bool force)
        {
            string file = txtFile.Text.Trim();
            // Unless forced, an unchanged path returns the earlier result without touching the
            // combo box or the file.
            if (!force && file == sheetsOf)
            {
                return cboSheet.Items.Count > 0;
            }
            // The path is recorded before any check. A missing or unreadable file is therefore
            // also cached and not retried until the text changes or a forced load is requested.
            sheetsOf = file;
            loadError = null;
            cboSheet.Items.Clear();
            if (file == "" || !File.Exists(file))
            {
                // Returns with an empty list and no loadError, so the caller shows its generic
                // message.
                return false;
            }
            try
            {
                IWorkbook workbook = Workbooks.Open(file);
                for (int i = 0; i < workbook.NumberOfSheets; i++)
                {
                    cboSheet.Items.Add(workbook.GetSheetName(i));
                }
            }
            catch (Exception ex)
            {
                // Sheet names added before the failure stay in the list. The message is kept for
                // CheckFile.
                loadError = ex.Message;
            }
            if (cboSheet.Items.Count > 0)
            {
                // Selecting the first sheet means cboSheet.Text names a sheet whenever the list
                // has any.
                cboSheet.SelectedIndex = 0;
            }
            return cboSheet.Items.Count > 0;
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            if (CheckFile())
            {
                DialogResult = DialogResult.OK;
            }
        }

        private bool CheckFile()
        {
            string file = txtFile.Text.Trim();
            if (file == "" || !File.Exists(file))
            {
                BusinessCommon.ShowMessage("请选择导入文件！", "");
                return false;
            }
            // The cached result is tried first. If it yields no sheets, a forced reload tries
            // again in case the file has changed or become readable since the last attempt.
            if (!LoadSheets(false) && !LoadSheets(true))
            {
                BusinessCommon.ShowMessage("无法读取导入文件！" + loadError, "");
                return false;
            }
            // The sheet is looked up again by this name in a freshly opened workbook. A name that
            // is no longer found is reported as "select a sheet".
            string sheetName = cboSheet.Text;
            List<string> header;
            try
            {
                IWorkbook workbook = Workbooks.Open(file);
                ISheet sheet = workbook.GetSheet(sheetName);
                if (sheet == null)
                {
                    BusinessCommon.ShowMessage("请选择工作表！", "");
                    return false;
                }
                header = Workbooks.Header(sheet, new DataFormatter(), workbook.GetCreationHelper().CreateFormulaEvaluator());
            }
            catch (Exception ex)
            {
                BusinessCommon.ShowMessage("无法读取导入文件！" + ex.Message, "");
                return false;
            }
            // Required names are trimmed in the same way as the header texts, and a null name
            // counts as empty. The comparison below is exact and case-sensitive.
            List<string> names = RequiredFields().Select(f => (f.FieldName ?? "").Trim()).ToList();
            for (int i = 0; i < names.Count; i++)
            {
                // Only the first names.Count header columns must match, position by position, and
                // extra columns after them are allowed. For example, required Code, Name against a
                // header of Code, Name, Note passes, while a header of Name, Code fails at
                // position 0.
                if (i >= header.Count || header[i] != names[i])
                {
                    BusinessCommon.ShowMessage("导入文件的列与要求不符，请检查！需要的列：" + string.Join(",", names), "");
                    return false;
                }
            }
            // These are set only on success, for the caller to read once DialogResult is OK.
            FileName = file;
            SheetName = sheetName;
            return true;
        }
    }

    /// <summary>导入时未能导入的行及其原因。</summary>
    public class FormImportError : Form
    {
        public FormImportError(DataTable dtError)
        {
            DialogParts.SetUp(this, "导入错误列表", 560, 360);
            // A null table shows a count of zero.
            Label lblInfo = new Label { Name = "lblInfo", Text = string.Format("以下 {0} 行未能导入：", dtError == null ? 0 : dtError.Rows.Count), Dock = DockStyle.Top, Height = 24, TextAlign = ContentAlignment.MiddleLeft };
            DataGridView dgvError = DialogParts.NewGrid("dgvError");
            dgvError.DataSource = dtError;
            Button btnOK = DialogParts.NewButton("btnOK", "关闭", DialogResult.OK);
            Controls.Add(dgvError);
            Controls.Add(lblInfo);
            Controls.Add(DialogParts.ButtonPanel(this, btnOK));
            // The close button is both the accept and the cancel button, so Enter and Esc both
            // close the form.
            AcceptButton = btnOK;
            CancelButton = btnOK;
        }
    }
}

namespace Torvoza.Eip
{
    public static partial class BusinessCommon
    {
        /// <summary>工作表的数据：首行为列名（文本列），其余非空行为数据行；工作表不存在时为无列的空表。</summary>
        public static DataTable GetSheetData(string file, string sheet)
        {
            // The file is opened without checks, so open or parse errors reach the caller.
            IWorkbook workbook = Workbooks.Open(file);
            DataTable table = new DataTable(sheet);
            ISheet data = workbook.GetSheet(sheet);
            if (data == null)
            {
                return table;
            }
            DataFormatter formatter = new DataFormatter();
            IFormulaEvaluator evaluator = workbook.GetCreationHelper().CreateFormulaEvaluator();
            List<string> header = Workbooks.Header(data, formatter, evaluator);
            foreach (string name in header)
            {
                // A blank header gets ColumnN, where N is the column's position counting from 1.
                // Duplicate names get a numeric suffix starting at 2, so the headers Code, Code,
                // blank become Code, Code2, Column3.
                string baseName = name == "" ? "Column" + (table.Columns.Count + 1) : name;
                string column = baseName;
                for (int n = 2; table.Columns.Contains(column); n++)
                {
                    column = baseName + n;
                }
                table.Columns.Add(column, typeof(string));
            }
            // Reading starts below the header row and LastRowNum is inclusive. When there are no
            // header columns, no rows are read.
            for (int r = data.FirstRowNum + 1; r <= data.LastRowNum && header.Count > 0; r++)
            {
                IRow row = data.GetRow(r);
                if (row == null)
                {
                    // Rows that were never defined in the sheet are skipped.
                    continue;
                }
                // Only as many cells as there are header columns are read, so any data beyond the
                // last header column is dropped.
                object[] values = new object[header.Count];
                for (int c = 0; c < header.Count; c++)
                {
                    values[c] = Workbooks.CellText(row.GetCell(c), formatter, evaluator);
                }
                // A row is left out when all its cells are blank after trimming. The stored values
                // themselves are not trimmed.
                if (values.Any(v => ((string)v).Trim() != ""))
                {
                    table.Rows.Add(values);
                }
            }
            return table;
        }
    }
}
