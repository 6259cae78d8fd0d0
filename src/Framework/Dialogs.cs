/*
 * Builds small WinForms dialogs in code: a progress window, a read-only table viewer and a goods
 * picker. DialogParts supplies the shared form setup, a right-aligned bottom button bar, standard
 * buttons and a read-only single-select DataGridView. GridViewerForm rebuilds its columns whenever
 * its field list or caption list changes. FormFilterTableGoods queries the server for goods on
 * load and on every filter change, copies the results into its own two-column table, and closes
 * with OK only after Pick has set DataRowReturn.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Torvoza.Core;

namespace Torvoza.Eip.Controls
{
    /// <summary>Pieces shared by the small dialogs here and in Import.cs.</summary>
    internal static class DialogParts
    {
        public static void SetUp(Form form, string text, int width, int height)
        {
            form.Text = text;
            form.ClientSize = new Size(width, height);
            form.StartPosition = FormStartPosition.CenterParent;
            form.MinimizeBox = false;
            form.ShowInTaskbar = false;
        }

        /// <summary>A bottom panel holding the given buttons from the right.</summary>
        public static Panel ButtonPanel(Form form, params Button[] buttons)
        {
            Panel panel = new Panel { Name = "panelButtons", Dock = DockStyle.Bottom, Height = 40, Width = form.ClientSize.Width };
            // Buttons are placed right to left, with an 8-pixel right margin and 6-pixel gaps. On
            // a 480-wide form, two 80-wide buttons land at x 386 for the last one and x 300 for
            // the first, so the first argument ends up leftmost.
            int x = form.ClientSize.Width - 8;
            for (int i = buttons.Length - 1; i >= 0; i--)
            {
                x -= buttons[i].Width + 6;
                buttons[i].Location = new Point(x, 8);
                // Right anchoring keeps the buttons at the right edge when the dialog is resized.
                buttons[i].Anchor = AnchorStyles.Top | AnchorStyles.Right;
                panel.Controls.Add(buttons[i]);
            }
            return panel;
        }

        public static Button NewButton(string name, string text, DialogResult result)
        {
            return new Button { Name = name, Text = text, DialogResult = result, Size = new Size(80, 25) };
        }

        public static DataGridView NewGrid(string name)
        {
            return new DataGridView
            {
                Name = name,
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                RowHeadersWidth = 24
            };
        }
    }

    /// <summary>处理进度窗口：ProgressBarLength 为总步数，SetProgressValue 每次前进一步。</summary>
    public class FormWaiting : Form
    {
        private readonly ProgressBar progressBar1;

        public FormWaiting()
        {
            DialogParts.SetUp(this, "请稍候", 320, 80);
            // This overrides the CenterParent set by SetUp, and with ControlBox off the user
            // cannot close the window from its title bar.
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            ControlBox = false;
            Label label1 = new Label { Name = "label1", Text = "正在处理，请稍候…", AutoSize = true, Location = new Point(12, 12) };
            progressBar1 = new ProgressBar { Name = "progressBar1", Location = new Point(12, 40), Size = new Size(296, 22), Minimum = 0, Maximum = 100, Step = 1 };
            Controls.Add(label1);
            Controls.Add(progressBar1);
        }

        /// <summary>总步数（进度条的最大值，负数按 0 处理），设置时进度归零。</summary>
        public int ProgressBarLength
        {
            get { return progressBar1.Maximum; }
            set
            {
                // The value is reset before the maximum changes, so every new total starts from
                // zero; for example, setting 5 after 3 steps leaves the bar at 0 of 5.
                progressBar1.Value = 0;
                // A negative total becomes 0.
                progressBar1.Maximum = Math.Max(0, value);
            }
        }

        /// <summary>前进一步（不超过最大值）并刷新窗口。</summary>
        public void SetProgressValue()
        {
            // Calls past the total leave the bar full instead of throwing.
            if (progressBar1.Value < progressBar1.Maximum)
            {
                progressBar1.Value++;
            }
            // Refresh repaints at once, so each step is drawn without waiting for the next paint
            // message.
            Refresh();
        }
    }

    /// <summary>以表格显示数据表；FieldListStrings / FieldCaptionListStrings：只显示的字段及其标题（逗号分隔）。</summary>
    public class GridViewerForm : Form
    {
        private readonly DataTable table;
        private readonly DataGridView gridData;
        private string fieldList = "";
        private string captionList = "";

        public GridViewerForm(DataTable dt)
        {
            table = dt;
            DialogParts.SetUp(this, "数据列表", 480, 360);
            gridData = DialogParts.NewGrid("gridData");
            // Without this, the grid would add its own column for every table column and ignore
            // the field list.
            gridData.AutoGenerateColumns = false;
            Button btnOK = DialogParts.NewButton("btnOK", "确定", DialogResult.OK);
            Controls.Add(gridData);
            Controls.Add(DialogParts.ButtonPanel(this, btnOK));
            AcceptButton = btnOK;
            CancelButton = btnOK;
            // BuildColumns runs again from both list setters, so the two properties can be set in
            // either order after construction.
            BuildColumns();
        }

        public string FieldListStrings
        {
            get { return fieldList; }
            set
            {
                fieldList = value ?? "";
                BuildColumns();
            }
        }

        public string FieldCaptionListStrings
        {
            get { return captionList; }
            set
            {
                captionList = value ?? "";
                BuildColumns();
            }
        }

        private static string[] Split(string list)
        {
            // Both the ASCII comma and the full-width '，' separate items; empty items are dropped
            // and the rest are trimmed.
            return list.Split(new[] { ',', '，' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
        }

        private void BuildColumns()
        {
            // The data source is detached first and reattached at the end, so the grid binds only
            // after the new columns exist.
            gridData.DataSource = null;
            gridData.Columns.Clear();
            if (table == null)
            {
                return;
            }
            string[] fields = Split(fieldList);
            string[] captions = Split(captionList);
            if (fields.Length == 0)
            {
                // An empty field list shows every table column, in table order.
                fields = table.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
            }
            for (int i = 0; i < fields.Length; i++)
            {
                DataColumn column = table.Columns[fields[i]];
                if (column == null)
                {
                    // Fields missing from the table are skipped, but i still counts them, so
                    // captions stay matched to the field list by position. Example: with fields
                    // 'A,X,B', captions 'a,x,b' and no column X, A shows 'a' and B shows 'b'.
                    continue;
                }
                // Boolean columns show as tick boxes; all other columns show as text.
                DataGridViewColumn gridColumn = column.DataType == typeof(bool)
                    ? (DataGridViewColumn)new DataGridViewCheckBoxColumn()
                    : new DataGridViewTextBoxColumn();
                gridColumn.Name = column.ColumnName;
                gridColumn.DataPropertyName = column.ColumnName;
                // A missing caption falls back to the column name.
                gridColumn.HeaderText = i < captions.Length ? captions[i] : column.ColumnName;
                gridData.Columns.Add(gridColumn);
            }
            gridData.DataSource = table;
        }
    }

    /// <summary>商品选择：输入的货号或名称（不分大小写）过滤未停用的商品；确定时 DataRowReturn 为所选行（GoodsID, GoodsName）。</summary>
    public class FormFilterTableGoods : Form
    {
        private readonly Label lblFilter;
        private readonly TextBox txtFilter;
        private readonly DataGridView gridGoods;

        public FormFilterTableGoods()
        {
            DialogParts.SetUp(this, "请选择一行", 480, 400);
            Panel top = new Panel { Name = "panelFilter", Dock = DockStyle.Top, Height = 36 };
            lblFilter = new Label { Name = "lblFilter", Text = "货号或名称", AutoSize = true, Location = new Point(8, 11) };
            txtFilter = new TextBox { Name = "txtFilter", Location = new Point(120, 7), Width = 350, Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right };
            top.Controls.Add(lblFilter);
            top.Controls.Add(txtFilter);
            gridGoods = DialogParts.NewGrid("gridGoods");
            // OK has no DialogResult of its own, so a click closes the form only when Pick
            // succeeds.
            Button btnOK = DialogParts.NewButton("btnOK", "确定", DialogResult.None);
            Button btnCancel = DialogParts.NewButton("btnCancel", "取消", DialogResult.Cancel);
            Controls.Add(gridGoods);
            Controls.Add(top);
            Controls.Add(DialogParts.ButtonPanel(this, btnOK, btnCancel));
            CancelButton = btnCancel;

            // Every change to the filter text queries the server again.
            txtFilter.TextChanged += (s, e) => LoadGoods();
            txtFilter.KeyDown += FilterOrGrid_KeyDown;
            gridGoods.KeyDown += FilterOrGrid_KeyDown;
            gridGoods.CellDoubleClick += (s, e) =>
            {
                if (e.RowIndex >= 0 && Pick())
                {
                    DialogResult = DialogResult.OK;
                }
            };
            btnOK.Click += (s, e) =>
            {
                if (Pick())
                {
                    DialogResult = DialogResult.OK;
                }
            };
        }

        public string FormID { get; set; }

        public string FilterTagID
        {
            get { return lblFilter.Text; }
            set { lblFilter.Text = value; }
        }

        public DataRow DataRowReturn { get; private set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The list is loaded on form load rather than in the constructor, and at first it uses
            // the empty filter.
            LoadGoods();
            txtFilter.Focus();
        }

        private void LoadGoods()
        {
            // A fresh two-column table is built each time, so the picked DataRow carries GoodsID
            // and GoodsName rather than the server's column names.
            DataTable goods = new DataTable("Goods");
            goods.Columns.Add("GoodsID", typeof(string));
            goods.Columns.Add("GoodsName", typeof(string));
            DataTable list = Agent.Generic.GetGoodsList(txtFilter.Text.Trim());
            if (list != null)
            {
                foreach (DataRow row in list.Rows)
                {
                    // Convert.ToString turns DBNull into an empty string.
                    goods.Rows.Add(Convert.ToString(row["Goods_No"]), Convert.ToString(row["Goods_Name"]));
                }
            }
            gridGoods.DataSource = goods;
            // Headers and the fill width are set again after each load, because the new data
            // source regenerates the columns.
            gridGoods.Columns["GoodsID"].HeaderText = "货号";
            gridGoods.Columns["GoodsName"].HeaderText = "名称";
            gridGoods.Columns["GoodsName"].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        }

        private bool Pick()
        {
            // With no current row, the first row is taken, so pressing Enter right after typing
            // picks the top match.
            DataGridViewRow row = gridGoods.CurrentRow ?? (gridGoods.Rows.Count > 0 ? gridGoods.Rows[0] : null);
            DataRowView view = row == null ? null : row.DataBoundItem as DataRowView;
            if (view == null)
            {
                BusinessCommon.ShowMessage("请选择一行！", "");
                return false;
            }
            // The row belongs to the table built by the latest LoadGoods call; the next filter
            // change replaces that table rather than updating it.
            DataRowReturn = view.Row;
            return true;
        }

        private void FilterOrGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                // SuppressKeyPress also stops Enter from reaching the control as a key press.
                e.SuppressKeyPress = true;
                if (Pick())
                {
                    DialogResult = DialogResult.OK;
                }
            }
            else if (e.KeyCode == Keys.Down && sender == txtFilter && gridGoods.Rows.Count > 0)
            {
                // Down in the filter box moves the focus into the grid when the grid has rows, and
                // the key itself is not passed on.
                e.Handled = true;
                gridGoods.Focus();
            }
        }
    }
}
