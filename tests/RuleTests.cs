/*
 * Holds two things: the RuleUi extensions that reach the form's private controls, run queries and
 * read the grids, the stored rule and the operation log, and the RuleTests class. RuleTests drives
 * new, modify, undo, delete, post, cancel and copy from the toolbar. Each confirmation is answered
 * through a queued Ui.Answer, and afterwards both the form and the rule stored on the server are
 * checked. The tests rely on the three seeded rules and on user 001. Several read the last lines
 * of the shared log, so they depend on the assembly running its tests one at a time.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraTab;
using Torvoza.Controls;
using Torvoza.Core;
using Torvoza.Eip;
using Xunit;

namespace LuckyBagRule.Tests
{
    /// <summary>
    /// Helpers shared by the test classes, mostly extensions on Ui that look up the form's controls
    /// by their field names.
    /// </summary>
    static class RuleUi
    {
        /// <summary>
        /// The query list is the GridView inside the report control, not a DevGridView like the two
        /// detail grids.
        /// </summary>
        public static GridView List(this Ui ui) { return ui.Field<Torvoza.Report.Core.ReportControl>("reportControl1").GridView; }
        public static DevGridView Bags(this Ui ui) { return ui.Field<DevGridView>("gvGoodsDetail"); }
        public static DevGridView Comps(this Ui ui) { return ui.Field<DevGridView>("gvLuckyGoods"); }
        public static string Id(this Ui ui) { return ui.Field<TextEdit>("txtLuckyBagRuleID").Text; }
        public static void Set(this Ui ui, string editor, object value) { ui.Field<BaseEdit>(editor).EditValue = value; }
        /// <summary>
        /// DoEvents after the click lets the handlers and any message box that the click opens run
        /// before the caller goes on.
        /// </summary>
        public static void Press(this Ui ui, string button) { ui.Field<SimpleButton>(button).PerformClick(); Application.DoEvents(); }
        /// <summary>Types the text into an editor's box key by key, as a user does.</summary>
        public static void TypeText(this Ui ui, string editor, string text) { TextBox box = ui.Field<BaseEdit>(editor).Controls.OfType<TextBox>().First(); box.Text = ""; foreach (char c in text) box.Text += c; }

        /// <summary>
        /// The first tab page is selected before the filter is filled in. Null dates clear that
        /// bound, so calling Query with no arguments lists every rule.
        /// </summary>
        public static void Query(this Ui ui, string id = "", object from = null, object to = null)
        {
            ui.Field<XtraTabControl>("xtraTabControl1").SelectedTabPageIndex = 0;
            LuckyBagRuleFilter f = ui.Field<LuckyBagRuleFilter>("LuckyBagRuleFilter1");
            f.txtBillID.Text = id; f.deDateFrom.EditValue = from; f.deDateTo.EditValue = to;
            ui.Press("btnQuery");
        }

        /// <summary>
        /// Setting the focused handle and then pumping messages lets the form's focus handler load
        /// that rule into the detail page.
        /// </summary>
        public static void Focus(this Ui ui, int row) { ui.List().FocusedRowHandle = row; Application.DoEvents(); }
        /// <summary>
        /// Each listed row gets its tick set or cleared through the cell editor; rows not listed
        /// keep their current tick.
        /// </summary>
        public static void Tick(this Ui ui, bool on, params int[] rows) { foreach (int r in rows) Ui.SetCell(ui.List(), r, "Select", on); }

        /// <summary>
        /// Joins one column's values in row order with commas, turning nulls into empty text; an
        /// empty grid gives an empty string.
        /// </summary>
        public static string Col(GridView v, string field)
        {
            return string.Join(",", Enumerable.Range(0, v.RowCount).Select(i => Convert.ToString(v.GetRowCellValue(i, field))));
        }

        /// <summary>The last n lines of the server's operation log as "user operation number" (module and time checked).</summary>
        public static string Log(int n)
        {
            // Reads the whole log table and keeps its last n rows. Skip with a negative count
            // skips nothing, so a shorter log returns every row.
            DataTable t = Agent.Generic.GetTableData("OperateLog", "", "").Tables[0];
            // The asserts inside the selector run lazily while string.Join enumerates, so every
            // returned row is checked for module and recent time.
            return string.Join("|", t.Rows.Cast<DataRow>().Skip(t.Rows.Count - n).Select(r =>
            {
                Assert.Equal("福袋规则设置", r["ModuleName"]);
                Assert.True((DateTime)r["LogTime"] > DateTime.Now.AddMinutes(-2));
                return r["UserID"] + " " + r["Operate"] + " " + r["BillID"];
            }));
        }

        /// <summary>
        /// Reads the first cell of each row in the dialog's gridData grid; the post test uses it to
        /// collect the failed numbers.
        /// </summary>
        public static string Shown(Form f)
        {
            return string.Join(",", Ui.Find<DataGridView>(f, "gridData").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
        }

        /// <summary>
        /// The returned set holds the header in table 0, the bags in table 1 and the components in
        /// table 2, as the tests below read them.
        /// </summary>
        public static DataSet Rule(string id) { return Agent.LuckyBagRule.SelectByID(id); }
        /// <summary>
        /// The field names are split on spaces. Each row becomes its values joined by spaces, and
        /// the rows are joined by commas.
        /// </summary>
        public static string Rows(DataTable t, string fields)
        {
            return string.Join(",", t.Rows.Cast<DataRow>().Select(r => string.Join(" ", fields.Split(' ').Select(f => r[f]))));
        }
    }

    public class RuleTests
    {
        [Fact]
        public void NewRuleIsRefusedUntilCompleteThenSavedAndListed()
        {
            using (Ui ui = new Ui())
            {
                // A new rule shows a placeholder number, the server date and one blank bag row.
                // The operator caption carries the code with no name until the rule is saved.
                ui.Click(ToolbarItems.New);
                Assert.Equal("新增状态", ui.Id());
                Assert.Equal(Agent.Generic.GetServerDate().Date, ui.Field<DateEdit>("deDate").DateTime);
                Assert.Equal("001/", ui.Status(StatusbarItems.OperatorCaption));
                Assert.Equal(1, ui.Bags().RowCount);
                // The undo is confirmed, and the messages are cleared so that the later check sees
                // only the save refusals.
                ui.Answer("Yes").Click(ToolbarItems.Cancel);
                ui.Messages.Clear();
                // The list is filled first so that the saved rule can appear in it as a fourth
                // row.
                ui.Query();
                ui.Click(ToolbarItems.New);
                // The codes are typed in lower case; the stored rule below holds them upper case
                // with their names filled in.
                Ui.SetCell(ui.Bags(), 0, "Goods_No", "fd001");
                ui.Press("btnAdd");
                Ui.SetCell(ui.Comps(), 0, "Goods_No", "G1002");
                Ui.SetCell(ui.Comps(), 0, "Quantity", "0");
                ui.Set("dateTakeEffectDate", new DateTime(2027, 3, 1));
                ui.Click(ToolbarItems.Save);
                ui.Set("dateLapseDate", new DateTime(2027, 2, 1));
                ui.Click(ToolbarItems.Save);
                ui.Set("dateLapseDate", new DateTime(2027, 4, 1));
                // An impossible date typed key by key must not replace the lapse date set just
                // before; the stored date stays 2027-04-01.
                ui.TypeText("dateLapseDate", "2027-04-32");
                ui.Press("btnAdd");
                ui.Click(ToolbarItems.Save);
                ui.Press("btnAdd");
                Ui.SetCell(ui.Comps(), 0, "Goods_No", "g1003");
                Ui.SetCell(ui.Comps(), 0, "Quantity", "3");
                ui.Click(ToolbarItems.Save);
                // Each save in turn is refused once. Missing dates are refused first, then an
                // effective date after the lapse date, then the goods detail, then the empty
                // manual number. The number stays in its new state throughout.
                Assert.Equal(new[] { "生效日期或失效日期不能为空！！！", "生效日期不能大于失效日期！！！", "请录入货品明细！！！", "手工单号不能为空！" }, ui.Messages);
                Assert.Equal("新增状态", ui.Id());
                ui.Set("txtManual_ID", "M-1");
                ui.Click(ToolbarItems.Save);
                // The expected number is today's date plus 0001, so this assumes no rule has yet
                // been numbered today.
                string id = "LB" + DateTime.Now.ToString("yyyyMMdd") + "0001";
                Assert.Equal(id, ui.Id());
                Assert.Equal(id, ui.List().GetFocusedRowCellValue("单号"));
                Assert.Equal(4, ui.List().RowCount);
                DataSet ds = RuleUi.Rule(id);
                Assert.Equal("M-1 001 False", RuleUi.Rows(ds.Tables[0], "Manual_ID Operator Posted"));
                Assert.Equal(new DateTime(2027, 4, 1), ds.Tables[0].Rows[0]["LapseDate"]);
                Assert.Equal("FD001 新年福袋A", RuleUi.Rows(ds.Tables[1], "Goods_No Goods_Name"));
                Assert.Equal("FD001 G1003 手套 3", RuleUi.Rows(ds.Tables[2], "LuckyBagGoods_No Goods_No Goods_Name Quantity"));
                Assert.Equal("001/管理员", ui.Status(StatusbarItems.OperatorCaption));
                Assert.NotEqual("", ui.Status(StatusbarItems.InputDateCaption));
                // Both the new and the save are logged; the new is logged under the placeholder
                // number.
                Assert.Equal("001 新增 新增状态|001 保存 " + id, RuleUi.Log(2));
            }
        }

        [Fact]
        public void ModifySavesUndoRestoresPostedIsRefused()
        {
            using (Ui ui = new Ui())
            {
                ui.Query();
                ui.Focus(1);
                ui.Click(ToolbarItems.Modify);
                ui.Set("txtRemark", "改过");
                ui.Click(ToolbarItems.Save);
                Assert.Equal("改过 001", RuleUi.Rows(RuleUi.Rule("LB202612010001").Tables[0], "Remark ModifyOperator"));
                Assert.Equal("001/管理员", ui.Status(StatusbarItems.ModifyOperatorCaption));
                Assert.NotEqual("", ui.Status(StatusbarItems.ModifyDateCaption));
                // A second modify is made and then undone with a Yes. Both the remark and the
                // component quantity must return to the saved values, and Save must end disabled.
                ui.Click(ToolbarItems.Modify);
                ui.Set("txtRemark", "撤掉");
                Ui.SetCell(ui.Comps(), 0, "Quantity", "7");
                ui.Answer("Yes").Click(ToolbarItems.Cancel);
                Assert.Equal("改过", ui.Field<MemoEdit>("txtRemark").Text);
                Assert.Equal("1,2", RuleUi.Col(ui.Comps(), "Quantity"));
                Assert.False(ui.Item(ToolbarItems.Save).Enabled);
                // Each modify is logged, but the undo writes no log line.
                Assert.Equal("001 修改 LB202612010001|001 保存 LB202612010001|001 修改 LB202612010001", RuleUi.Log(3));
                // The rule is posted behind the form's back as user 002, so the refusal must come
                // from a check made at the moment Modify is clicked.
                Agent.LuckyBagRule.Post("LB202612010001", "002");
                ui.Click(ToolbarItems.Modify);
                Assert.Equal("单据已审核，不能进行此操作！", ui.Messages.Last());
                Assert.False(ui.Item(ToolbarItems.Save).Enabled);
            }
        }

        [Fact]
        public void DeleteOneRefusedWhenPostedAndSeveralSkippingPosted()
        {
            using (Ui ui = new Ui())
            {
                ui.Query();
                // With the posted first row ticked, Delete acts on the ticked rows rather than the
                // focused one and is refused.
                ui.Tick(true, 0);
                ui.Focus(2);
                ui.Answer("Yes", "OK").Click(ToolbarItems.Delete);
                Assert.Equal("单据已审核，不能进行此操作！", ui.Messages.Last());
                ui.Tick(false, 0);
                ui.Focus(2);
                // With no ticks, the focused unposted third rule is deleted on a single Yes.
                ui.Answer("Yes").Click(ToolbarItems.Delete);
                Assert.Equal("LB202611200001,LB202612010001", RuleUi.Col(ui.List(), "单号"));
                // Of the two ticked rows, the first is posted, so the batch deletes only the
                // second and still reports success.
                ui.Tick(true, 0, 1);
                ui.Answer("Yes", "OK").Click(ToolbarItems.Delete);
                Assert.Equal("批量删除成功!", ui.Messages.Last());
                Assert.Equal("LB202611200001", RuleUi.Col(ui.List(), "单号"));
                // Both the deleted rule's components and the other deleted rule's header must be
                // gone from the server.
                Assert.Equal(0, RuleUi.Rule("LB202612010001").Tables[2].Rows.Count + RuleUi.Rule("LB202612050001").Tables[0].Rows.Count);
                Assert.Equal("001 删除 LB202612050001|001 删除 LB202612010001", RuleUi.Log(2));
            }
        }

        [Fact]
        public void PostOneRefusedWhenPostedAndSeveralListingFailures()
        {
            using (Ui ui = new Ui())
            {
                ui.Query();
                ui.Focus(1);
                // Posting the focused unposted rule marks the posted box and names the poster at
                // once.
                ui.Answer("Yes").Click(ToolbarItems.Post);
                Assert.True(ui.Field<CheckEdit>("chkPosted").Checked);
                Assert.Equal("001/管理员", ui.Status(StatusbarItems.PosterCaption));
                Assert.Equal("001 审核 LB202612010001", RuleUi.Log(1));
                // A posted row is ticked while another row is focused, and Post is refused for the
                // ticked posted rule.
                ui.Tick(true, 0);
                ui.Focus(2);
                ui.Answer("Yes", "OK").Click(ToolbarItems.Post);
                Assert.Equal("单据已审核，不能进行此操作！", ui.Messages.Last());
                // Rows 1 and 2 are ticked on top of row 0, so the first two are already posted and
                // the batch must list both as failures.
                ui.Tick(true, 1, 2);
                string failed = null;
                // The queued answers are used in order: Yes to confirm, then the failure dialog is
                // read and closed, then OK on the success message.
                ui.Answer("Yes").Dialog(f => { failed = RuleUi.Shown(f); f.Close(); }).Answer("OK").Click(ToolbarItems.Post);
                // The first three messages are the earlier confirmations and the refusal, which
                // are skipped.
                Assert.Equal(new[] { "请确定是否批量审核", "审核失败列表", "批量审核成功!" }, ui.Messages.Skip(3));
                Assert.Equal("LB202611200001,LB202612010001", failed);
                Assert.True(Agent.Generic.IsPosted("LuckyBagRule", "LuckyBagRuleID", "LB202612050001"));
            }
        }

        [Fact]
        public void CancelPostedRuleAloneAndCopyOwnRule()
        {
            using (Ui ui = new Ui())
            {
                ui.Query();
                // With two rows ticked, CancelBill is refused before asking anything, and only an
                // OK is needed.
                ui.Tick(true, 1, 2);
                ui.Focus(0);
                ui.Answer("OK").Click(ToolbarItems.CancelBill);
                Assert.Equal("不允许批量取消多行", ui.Messages.Last());
                ui.Tick(false, 1, 2);
                ui.Focus(0);
                // With no ticks, cancelling the focused posted rule sets the cancel box and
                // records the cancelling user on the server.
                ui.Answer("Yes").Click(ToolbarItems.CancelBill);
                Assert.True(ui.Field<CheckEdit>("checkCancel").Checked);
                Assert.Equal("001/管理员", ui.Status(StatusbarItems.CancelBillOperatorCaption));
                Assert.NotEqual("", ui.Status(StatusbarItems.CancelBillDateCaption));
                Assert.Equal("True 001", RuleUi.Rows(RuleUi.Rule("LB202611200001").Tables[0], "Cancel CancelUser"));
                // Copying the cancelled rule gives a new number that is neither posted nor
                // cancelled, owned by 001 and with the same components.
                ui.Answer("Yes", "Yes").Click(ToolbarItems.Copy);
                string id = "LB" + DateTime.Now.ToString("yyyyMMdd") + "0001";
                Assert.Equal(id, ui.List().GetFocusedRowCellValue("单号"));
                Assert.Equal(id, ui.Id());
                DataSet ds = RuleUi.Rule(id);
                Assert.Equal("SD-1120 False False 001", RuleUi.Rows(ds.Tables[0], "Manual_ID Posted Cancel Operator"));
                Assert.Equal("FD001 G1001 1,FD001 G1002 1", RuleUi.Rows(ds.Tables[2], "LuckyBagGoods_No Goods_No Quantity"));
                Assert.Equal("001 取消福袋 LB202611200001|001 复制 LB202611200001", RuleUi.Log(2));
                // The third rule was entered by user 002, so the copy is refused and the list
                // keeps four rows.
                ui.Focus(2);
                ui.Click(ToolbarItems.Copy);
                Assert.Equal("不能复制非当前用户制作的单!", ui.Messages.Last());
                Assert.Equal(4, ui.List().RowCount);
            }
        }

        [Fact]
        public void ServerRefusesPostTwiceCancelUnpostedDeletePosted()
        {
            // These calls go straight to the server with no form, after signing in on a temporary
            // working file that is deleted at the end.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            Assert.True(Program.SignIn("001", file));
            Assert.Contains("不能重复审核", Assert.ThrowsAny<Exception>(() => Agent.LuckyBagRule.Post("LB202611200001", "001")).Message);
            Assert.Contains("未审核，不能取消", Assert.ThrowsAny<Exception>(() => Agent.LuckyBagRule.Cancel("LB202612010001", "001")).Message);
            Assert.Contains("已审核，不能删除", Assert.ThrowsAny<Exception>(() => Agent.LuckyBagRule.DeleteByID("LB202611200001", "001")).Message);
            // The refused delete must leave the posted rule in place.
            Assert.Equal(1, RuleUi.Rule("LB202611200001").Tables[0].Rows.Count);
            File.Delete(file);
        }
    }
}
