/*
 * Tests the Import command of the lucky-bag rule form with xUnit. Each test writes a workbook with
 * NPOI to a temp file, enters its path in the import dialog, then checks the messages, the list of
 * refused rows and what the bag and component grids hold afterwards. One test imports into the
 * rule as stored and one after moving its lapse date to yesterday, and they show different
 * handling of a bag already on the rule: refused in the first, its components replaced in the
 * second.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using ICSharpCode.SharpZipLib.Zip;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Torvoza.Controls;
using Torvoza.Core;
using Xunit;

namespace LuckyBagRule.Tests
{
    public class ImportTests
    {
        /// <summary>
        /// Required column titles in the order the header must have; swapping the first two is
        /// refused.
        /// </summary>
        static readonly object[] Head = { "福袋货号", "子商品货号", "数量" };

        /// <summary>
        /// Each argument is one sheet row from row 0: int values become numeric cells, strings text
        /// cells, and null leaves no cell, so a two-value row has no quantity cell; any other type
        /// fails the string cast.
        /// </summary>
        static string Xlsx(params object[][] rows)
        {
            XSSFWorkbook wb = new XSSFWorkbook();
            ISheet s = wb.CreateSheet("S");
            for (int r = 0; r < rows.Length; r++)
            {
                IRow row = s.CreateRow(r);
                for (int c = 0; c < rows[r].Length; c++)
                    if (rows[r][c] is int) row.CreateCell(c).SetCellValue((int)rows[r][c]);
                    else if (rows[r][c] != null) row.CreateCell(c).SetCellValue((string)rows[r][c]);
            }
            // A random name in the temp folder keeps each workbook apart.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
            using (FileStream f = File.Create(file)) wb.Write(f);
            return file;
        }

        /// <summary>Stores the workbook again without compression, as a spreadsheet program may: larger than NPOI writes it.</summary>
        static string Stored(string file)
        {
            // All bytes are read first because File.Create below truncates the same path.
            byte[] packed = File.ReadAllBytes(file);
            using (ZipInputStream zin = new ZipInputStream(new MemoryStream(packed)))
            using (ZipOutputStream zout = new ZipOutputStream(File.Create(file)))
            {
                // Level 0 writes the entries without compressing them.
                zout.SetLevel(0);
                for (ZipEntry e; (e = zin.GetNextEntry()) != null;)
                {
                    // A fresh entry carrying only the name, into which the entry's uncompressed
                    // data is copied.
                    zout.PutNextEntry(new ZipEntry(e.Name));
                    zin.CopyTo(zout);
                }
            }
            return file;
        }

        static Action<Form> Choose(string file)
        {
            return f => { Ui.Find<TextBox>(f, "txtFile").Text = file; Ui.Find<Button>(f, "btnOK").PerformClick(); };
        }

        static string[] Rows(DevGridView v, params string[] fields)
        {
            // One string per row: the display texts of the given columns joined with spaces, e.g.
            // G1002 围巾 2.
            return Enumerable.Range(0, v.RowCount).Select(i => string.Join(" ", fields.Select(f => v.GetRowCellDisplayText(i, v.Columns[f])))).ToArray();
        }

        /// <summary>导入 on a rule in effect: a wrong header is refused and the dialog stays open for another file;
        /// good rows merged, refused rows listed.</summary>
        [Fact]
        public void ImportMergesGoodRowsAndListsRefusedOnes()
        {
            using (Ui ui = new Ui(billID: "LB202612010001"))
            {
                ui.Click(ToolbarItems.Modify);
                bool shown = false;
                string[] errors = null;
                string bad = Xlsx(new object[] { "子商品货号", "福袋货号", "数量" }, new object[] { "G1002", "FD003", 2 });
                string good = Xlsx(Head, new object[] { "FD003", "G1002", 2 }, new object[] { " fd003 ", " g1004 ", 1 },
                    new object[] { "FD003", "G1003" }, new object[] { "FD003", "G1003", 0 }, new object[] { "FD003", "X999", 1 },
                    new object[] { "FD003", "G9001", 1 }, new object[] { "FD001", "G1004", 1 }, new object[] { "FD003", "G1002", 3 });
                // Runs once the dialog shows: records whether OK lies fully inside its parent's
                // client area, tries the bad header, then queues the good file so it is chosen
                // after the refusal while the same dialog is still open.
                ui.Dialog(f => f.BeginInvoke((Action)(() =>
                {
                    Button ok = Ui.Find<Button>(f, "btnOK");
                    shown = ok.Parent.ClientRectangle.Contains(ok.Bounds);
                    Choose(bad)(f);
                    f.BeginInvoke(Choose(good), f);
                }))).Answer("OK")
                  .Dialog(f => { errors = ((DataTable)Ui.Find<DataGridView>(f, "dgvError").DataSource).Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)).ToArray(); f.Close(); })
                  .Answer("OK");
                ui.Click(ToolbarItems.Import);
                Assert.True(shown);
                Assert.Equal(new[] { "福袋导入", "导入文件的列与要求不符，请检查！需要的列：福袋货号,子商品货号,数量", "导入错误列表", "导入成功!" }, ui.Messages);
                // A missing quantity shows as 0 but is refused as empty, 0 is refused as not above
                // 0, X999 and G9001 are unknown, FD001 is already a bag of this rule, and the last
                // FD003 G1002 repeats an earlier row, so the first is kept with quantity 2.
                Assert.Equal(new[] { "FD003 G1003 0 数量不能为空!", "FD003 G1003 0 数量必须大于0!", "FD003 X999 1 该子商品货号不存在!",
                    "FD003 G9001 1 该子商品货号不存在!", "FD001 G1004 1 此单据中已存在该福袋货号!", "FD003 G1002 3 货号重复!" }, errors);
                DevGridView bags = ui.Field<DevGridView>("gvGoodsDetail"), parts = ui.Field<DevGridView>("gvLuckyGoods");
                // FD003 is added as a new bag with its goods name.
                Assert.Equal(new[] { "FD001 新年福袋A", "FD002 新年福袋B", "FD003 春节福袋" }, Rows(bags, "Goods_No", "Goods_Name"));
                bags.FocusedRowHandle = 2;
                // FD003 got G1002 and, from the padded lower-case row, G1004: matching ignores
                // spaces and case.
                Assert.Equal(new[] { "G1002 围巾 2", "G1004 帽子 1" }, Rows(parts, "Goods_No", "Goods_Name", "Quantity"));
                bags.FocusedRowHandle = 0;
                // FD001 keeps its components; the refused FD001 G1004 row added nothing.
                Assert.Equal(new[] { "G1001 保温杯 1", "G1003 手套 2" }, Rows(parts, "Goods_No", "Goods_Name", "Quantity"));
            }
        }

        /// <summary>A lapsed rule: an imported bag already on the rule gets its components replaced; the workbook
        /// written back replaces the whole file.</summary>
        [Fact]
        public void ImportIntoLapsedRuleReplacesBagComponents()
        {
            using (Ui ui = new Ui(billID: "LB202612010001"))
            {
                ui.Click(ToolbarItems.Modify);
                // A lapse date of yesterday makes the rule lapsed whatever day the test runs.
                ui.Field<DateEdit>("dateLapseDate").EditValue = DateTime.Today.AddDays(-1);
                // The lower-case fd001 matches the bag FD001 already on the rule.
                string file = Stored(Xlsx(Head, new object[] { "fd001", "G1004", 3 }, new object[] { "FD001", "G1002", 1 }));
                ui.Dialog(Choose(file)).Answer("OK");
                ui.Click(ToolbarItems.Import);
                using (ZipFile zip = new ZipFile(file))
                {
                    // TestArchive(true) reads every entry and checks its CRC, so the file left
                    // after the import must be a whole, readable archive.
                    Assert.True(zip.TestArchive(true));
                }
                DevGridView bags = ui.Field<DevGridView>("gvGoodsDetail"), parts = ui.Field<DevGridView>("gvLuckyGoods");
                // No new bag: both rows went to FD001.
                Assert.Equal(new[] { "FD001", "FD002" }, Rows(bags, "Goods_No"));
                bags.FocusedRowHandle = 0;
                // FD001's earlier components are gone, replaced by exactly the two imported, in
                // file order.
                Assert.Equal(new[] { "G1004 3", "G1002 1" }, Rows(parts, "Goods_No", "Quantity"));
                bags.FocusedRowHandle = 1;
                // FD002, not in the file, keeps its components.
                Assert.Equal(new[] { "G1002 1", "G1004 1" }, Rows(parts, "Goods_No", "Quantity"));
            }
        }
    }
}
