/*
 * Drives the lucky-bag rule form with xUnit through toolbar clicks, key presses, dialog actions
 * and grid edits. It checks toolbar enablement, editor read-only flags, status bar texts, the
 * messages raised and the contents of the bag grid gvGoodsDetail and the component grid
 * gvLuckyGoods. Tb and Ro fold the flags into strings of 1s and 0s in the fixed order of Items and
 * Editors, so a whole form state is compared in one assertion. Answers and dialog actions are set
 * up before the click or key press that raises them, and several tests open on a stored rule
 * number and click Modify before editing.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using Torvoza.Common;
using Torvoza.Controls;
using Torvoza.Core;
using Torvoza.Eip;
using Torvoza.Report.Core;
using Xunit;

namespace LuckyBagRule.Tests
{
    public class FrameworkTests
    {
        /// <summary>
        /// Order of the bits in Tb: with New, Modify, Delete, Post and Copy enabled the string
        /// reads 111001100.
        /// </summary>
        static readonly ToolbarItems[] Items = { ToolbarItems.New, ToolbarItems.Modify, ToolbarItems.Delete, ToolbarItems.Save, ToolbarItems.Cancel, ToolbarItems.Post, ToolbarItems.Copy, ToolbarItems.CancelBill, ToolbarItems.Import };
        /// <summary>
        /// Order of the first eight bits in Ro; Ro appends the bag grid as a ninth bit.
        /// </summary>
        static readonly string[] Editors = { "txtLuckyBagRuleID", "deDate", "txtManual_ID", "chkPosted", "checkCancel", "txtRemark", "dateTakeEffectDate", "dateLapseDate" };

        /// <summary>
        /// Maps each flag to one character in order, e.g. true, false, true gives 101.
        /// </summary>
        static string Bits(params bool[] b) { return string.Concat(b.Select(x => x ? "1" : "0")); }
        static string Tb(Ui ui) { return Bits(Items.Select(i => ui.Item(i).Enabled).ToArray()); }
        /// <summary>
        /// The first eight bits are ReadOnly flags, where 1 means locked, but the ninth is the bag
        /// grid's Editable flag, where 1 means open; so 100110001 while editing says the number,
        /// Posted and Cancel editors stay locked and the grid takes input.
        /// </summary>
        static string Ro(Ui ui) { return Bits(Editors.Select(n => ui.Field<BaseEdit>(n).Properties.ReadOnly).Append(ui.Field<DevGridView>("gvGoodsDetail").OptionsBehavior.Editable).ToArray()); }
        static DevGridView Bags(Ui ui) { return ui.Field<DevGridView>("gvGoodsDetail"); }
        static DevGridView Parts(Ui ui) { return ui.Field<DevGridView>("gvLuckyGoods"); }
        /// <summary>
        /// Joins the raw value of field f in every visible row with commas; an empty cell leaves
        /// nothing after its comma, so a filled row followed by an empty one reads FD003, with a
        /// trailing comma.
        /// </summary>
        static string Rows(GridView v, string f) { return string.Join(",", Enumerable.Range(0, v.RowCount).Select(r => v.GetRowCellValue(r, f))); }

        /// <summary>
        /// Runs the query on the first tab and focuses the given row of the result list; by the
        /// toolbar strings the tests expect, row 0 is a posted rule and row 1 one not posted.
        /// </summary>
        static GridView Query(Ui ui, int row)
        {
            ui.Field<DevExpress.XtraTab.XtraTabControl>("xtraTabControl1").SelectedTabPageIndex = 0;
            ui.Field<SimpleButton>("btnQuery").PerformClick();
            GridView list = ui.Field<ReportControl>("reportControl1").GridView;
            list.FocusedRowHandle = row;
            // Processes queued window messages so the form reacts to the query and the focus
            // change before the caller reads its state.
            Application.DoEvents();
            return list;
        }

        /// <summary>
        /// Cancels the edit with Yes given ahead; the tests then expect the toolbar and editor
        /// strings from before New or Modify.
        /// </summary>
        static void Undo(Ui ui) { ui.Answer("Yes"); ui.Click(ToolbarItems.Cancel); }

        /// <summary>Picks in the goods picker: types the filter, checks the goods listed, clicks OK.</summary>
        static Ui Pick(Ui ui, string filter, string listed)
        {
            // Returns what ui.Dialog returns, so a caller can chain Answer onto it; the Assert
            // runs inside the picker and checks the exact goods listed, in order, before OK is
            // clicked.
            return ui.Dialog(f =>
            {
                Ui.Find<TextBox>(f, "txtFilter").Text = filter;
                Application.DoEvents();
                Assert.Equal(listed, string.Join(",", Ui.Find<DataGridView>(f, "gridGoods").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value)));
                Ui.Find<Button>(f, "btnOK").PerformClick();
            });
        }

        [Fact]
        public void ToolbarFollowsEditAndPostState()
        {
            using (Ui ui = new Ui())
            {
                // Nothing loaded yet: New, Modify, Delete, Post and Copy are enabled, Save,
                // Cancel, CancelBill and Import are not.
                Assert.Equal("111001100", Tb(ui));
                ui.Click(ToolbarItems.Modify);
                // With no rule loaded, Modify and Post both end in the not-found message, and Post
                // asks for confirmation first, as the three expected messages show.
                ui.Answer("Yes").Click(ToolbarItems.Post);
                Assert.Equal(new[] { "单据[]不存在", "是否确认审核？", "单据[]不存在" }, ui.Messages);
                ui.Click(ToolbarItems.New);
                // While editing only Save, Cancel and Import are enabled.
                Assert.Equal("000110001", Tb(ui));
                Undo(ui);
                GridView list = Query(ui, 0);
                // Row 0 is posted, so only New, Copy and CancelBill stay enabled.
                Assert.Equal("100000110", Tb(ui));
                ui.Click(ToolbarItems.New);
                Assert.Equal("000110001", Tb(ui));
                Undo(ui);
                Assert.Equal("100000110", Tb(ui));
                list.FocusedRowHandle = 1;
                // Row 1 is not posted and gives the same string as before any rule was loaded.
                Assert.Equal("111001100", Tb(ui));
                string caption = null;
                // Handles the confirmation as a form: records its caption and clicks the button
                // whose text is Yes, so both the caption 提示 and the posting can be checked.
                ui.Dialog(f => { caption = f.Text; f.Controls.OfType<Button>().First(b => b.Text == "Yes").PerformClick(); });
                ui.Click(ToolbarItems.Post);
                Assert.Equal("提示", caption);
                Assert.Equal("是否确认审核？", ui.Messages.Last());
                // After posting, the toolbar matches that of the posted row 0.
                Assert.Equal("100000110", Tb(ui));
            }
        }

        [Fact]
        public void UserWithoutRightsCannotPostCancelOrEditBillDate()
        {
            // The expected strings differ from the default run only in CancelBill on posted row 0
            // (100000100 against 100000110) and Post on row 1 (111000100 against 111001100).
            using (Ui ui = new Ui("002"))
            {
                GridView list = Query(ui, 0);
                Assert.Equal("100000100", Tb(ui));
                list.FocusedRowHandle = 1;
                Assert.Equal("111000100", Tb(ui));
                ui.Click(ToolbarItems.Modify);
                Assert.Equal("000110001", Tb(ui));
                // Against the 100110001 the default run gets on Modify, the second bit stays 1:
                // the bill date editor deDate remains read-only.
                Assert.Equal("110110001", Ro(ui));
                Undo(ui);
                Assert.Equal("111000100", Tb(ui));
            }
        }

        [Fact]
        public void StatusBarShowsWhoDidWhatToTheRule()
        {
            using (Ui ui = new Ui())
            {
                // Reads the listed status items and joins them with |; an empty item leaves
                // nothing between its bars.
                Func<StatusbarItems[], string> st = s => string.Join("|", s.Select(ui.Status));
                StatusbarItems[] all = { StatusbarItems.OperatorCaption, StatusbarItems.InputDateCaption, StatusbarItems.ModifyOperatorCaption, StatusbarItems.ModifyDateCaption, StatusbarItems.PosterCaption, StatusbarItems.PostDateCaption, StatusbarItems.CancelBillOperatorCaption, StatusbarItems.CancelBillDateCaption };
                GridView list = Query(ui, 2);
                // Row 2 was entered by 002 and modified by 001 and is neither posted nor
                // cancelled; users show as id/name and times as the DateTime's default string, so
                // the expectation follows the machine's culture.
                Assert.Equal("002/录入员|" + new DateTime(2026, 12, 5, 11, 40, 0) + "|001/管理员|" + new DateTime(2026, 12, 6, 16, 20, 0) + "||||", st(all));
                list.FocusedRowHandle = 0;
                // Row 0 has no modifier but a poster, and is not cancelled.
                Assert.Equal("001/管理员|" + new DateTime(2026, 11, 20, 9, 30, 0) + "|||001/管理员|" + new DateTime(2026, 11, 21, 10, 15, 0) + "||", st(all));
                ui.Answer("Yes");
                ui.Click(ToolbarItems.CancelBill);
                // CancelBill answered Yes fills the cancel operator and date, and the toolbar then
                // loses CancelBill.
                Assert.Equal("001/管理员", ui.Status(StatusbarItems.CancelBillOperatorCaption));
                Assert.NotEqual("", ui.Status(StatusbarItems.CancelBillDateCaption));
                Assert.Equal("100000100", Tb(ui));
                // ToolStrip gives Overflow or None to items it does not lay out on the strip
                // itself, so this checks that every status caption fits on the main strip.
                Assert.DoesNotContain(ui.Field<ToolStrip>("barStatus").Items.Cast<ToolStripItem>(), i => i.Placement != ToolStripItemPlacement.Main);
            }
        }

        [Fact]
        public void RuleEditorsReadOnlyWhileBrowsingButForExceptions()
        {
            using (Ui ui = new Ui(billID: "LB202612010001"))
            {
                // Browsing: all eight editors read-only and the bag grid closed.
                Assert.Equal("111111110", Ro(ui));
                ui.Click(ToolbarItems.Modify);
                // Modify opens all editors but the number, Posted and Cancel, and opens the grid;
                // New gives the same string.
                Assert.Equal("100110001", Ro(ui));
                Undo(ui);
                Assert.Equal("111111110", Ro(ui));
                ui.Click(ToolbarItems.New);
                Assert.Equal("100110001", Ro(ui));
                Undo(ui);
                // Cancelling a new rule leaves the number empty instead of returning to the rule
                // the form opened with.
                Assert.Equal("", ui.Field<TextEdit>("txtLuckyBagRuleID").Text);
            }
        }

        [Fact]
        public void RequiredEditorsStarredAndCheckedOnSave()
        {
            using (Ui ui = new Ui())
            {
                // Labels 2 and 3 carry a star, matching the date and manual-number editors; number
                // and remark have none.
                Assert.Equal("单号,*日期,*手工单号,备注", string.Join(",", new[] { "label1", "label2", "label3", "label6" }.Select(n => ui.Field<Label>(n).Text)));
                ui.Click(ToolbarItems.New);
                ui.Field<DateEdit>("dateTakeEffectDate").EditValue = new DateTime(2027, 1, 1);
                ui.Field<DateEdit>("dateLapseDate").EditValue = new DateTime(2027, 2, 1);
                // Both dates, a bag and a component are filled and only 手工单号 stays empty; the save
                // is refused with its message and the form stays in EditNew.
                Ui.SetCell(Bags(ui), 0, "Goods_No", "FD001");
                ui.Field<SimpleButton>("btnAdd").PerformClick();
                Ui.SetCell(Parts(ui), 0, "Goods_No", "G1001");
                ui.Answer("OK");
                ui.Click(ToolbarItems.Save);
                Assert.Equal("手工单号不能为空！", ui.Messages.Last());
                Assert.Equal(EditStatus.EditNew, ui.Form.CurrentEditStatus);
                ui.Field<TextEdit>("txtManual_ID").EditValue = "M-1";
                ui.Click(ToolbarItems.Save);
                // With the manual number set the save goes through, leaves edit mode and shows a
                // number starting with LB.
                Assert.Equal(EditStatus.FormFocus, ui.Form.CurrentEditStatus);
                Assert.StartsWith("LB", ui.Field<TextEdit>("txtLuckyBagRuleID").Text);
            }
        }

        [Fact]
        public void CtrlDeleteRemovesBagsWithPartsAndDownAddsRow()
        {
            using (Ui ui = new Ui(billID: "LB202612010001"))
            {
                DevGridView bags = Bags(ui), parts = Parts(ui);
                ui.Click(ToolbarItems.Modify);
                bags.FocusedRowHandle = 0;
                // Shift+Down extends the selection from row 0 to row 1, so the delete covers both
                // bags.
                Ui.Key(bags, Keys.Shift | Keys.Down);
                ui.Answer("No");
                // Answered No the rows stay; answered Yes both go.
                Ui.Key(bags, Keys.Control | Keys.Delete);
                Assert.Equal("FD001,FD002", Rows(bags, "Goods_No"));
                ui.Answer("Yes");
                Ui.Key(bags, Keys.Control | Keys.Delete);
                Assert.Equal("是否删除选中的行？", ui.Messages.Last());
                // One empty row is left, and the component table has no current rows, since
                // DataTable.Select() skips deleted ones: the components went with their bags.
                Assert.Equal("", Rows(bags, "Goods_No"));
                Assert.Equal(1, bags.RowCount);
                Assert.Empty(((DataTable)parts.GridControl.DataSource).Select());
                Ui.SetCell(bags, 0, "Goods_No", "FD003");
                bags.FocusedColumn = bags.Columns["Goods_Name"];
                // Down from the filled row's Goods_Name cell adds an empty row and moves focus to
                // its Goods_No cell.
                Ui.Key(bags, Keys.Down);
                Assert.Equal("FD003,", Rows(bags, "Goods_No"));
                Assert.Equal(1, bags.FocusedRowHandle);
                Assert.Equal("Goods_No", bags.FocusedColumn.FieldName);
                ui.Field<SimpleButton>("btnAdd").PerformClick();
                Ui.Key(parts, Keys.Down);
                // Down in the component grid does not add a second row after the one btnAdd added.
                Assert.Equal(1, parts.RowCount);
            }
        }

        [Fact]
        public void EnterOnEmptyGoodsCellPicksGoods()
        {
            using (Ui ui = new Ui(billID: "LB202612050001"))
            {
                DevGridView bags = Bags(ui), parts = Parts(ui);
                ui.Click(ToolbarItems.Modify);
                Ui.Key(bags, Keys.Down);
                // The picker action runs through BeginInvoke once the dialog shows: filter zzz and
                // OK, then, in a later BeginInvoke, a filter matching the 新年 bags and OK.
                ui.Dialog(f => f.BeginInvoke((Action)(() =>
                {
                    Ui.Find<TextBox>(f, "txtFilter").Text = "zzz";
                    Ui.Find<Button>(f, "btnOK").PerformClick();
                    f.BeginInvoke((Action)(() => { Ui.Find<TextBox>(f, "txtFilter").Text = "新年"; Ui.Find<Button>(f, "btnOK").PerformClick(); }));
                }))).Answer("OK");
                Ui.Key(bags, Keys.Enter);
                // Enter on the empty Goods_No cell opens the picker; these two messages are
                // expected, and the row ends with FD001 and its name.
                Assert.Equal(new[] { "请选择一行", "请选择一行！" }, ui.Messages);
                Assert.Equal("FD003,FD001", Rows(bags, "Goods_No"));
                Assert.Equal("春节福袋,新年福袋A", Rows(bags, "Goods_Name"));
                Ui.Key(bags, Keys.Down);
                // The filter fd003 lists FD003 whatever the case; FD003 is already row 0, so Enter
                // gives 货号重复！ and the row stays empty.
                Pick(ui, "fd003", "FD003").Answer("OK");
                Ui.Key(bags, Keys.Enter);
                Assert.Equal("货号重复！", ui.Messages.Last());
                Assert.Equal("FD003,FD001,", Rows(bags, "Goods_No"));
                bags.FocusedRowHandle = 1;
                ui.Field<SimpleButton>("btnAdd").PerformClick();
                parts.FocusedColumn = parts.Columns["Goods_No"];
                // The filter g lists four components; G9001, which the import tests refuse as
                // unknown, is not among them.
                Pick(ui, "g", "G1001,G1002,G1003,G1004");
                Ui.Key(parts, Keys.Enter);
                // The first four columns of the new component row: bag FD001, the first listed
                // goods G1001, its name and quantity 1.
                Assert.Equal("FD001|G1001|保温杯|1", string.Join("|", parts.GetDataRow(0).ItemArray.Take(4)));
            }
        }

        [Fact]
        public void ConvertersSelectionAndPostCheck()
        {
            Assert.Equal("", ConvertService.ConvertToString(DBNull.Value));
            // DBNull and the unparsable x1 together give 0.
            Assert.Equal(0, ConvertService.ConvertToInt(DBNull.Value) + ConvertService.ConvertToInt("x1"));
            // Spaces are trimmed and the fraction cut off: 12.7 gives 12, not 13.
            Assert.Equal(12, ConvertService.ConvertToInt(" 12.7 "));
            // An unparsable date gives DateTime.MinValue rather than an exception.
            Assert.Equal(DateTime.MinValue, ConvertService.ConvertToDateTime("bad"));
            Assert.False(ConvertService.ConvertToBool(DBNull.Value) || ConvertService.ConvertToBool("no"));
            Assert.True(ConvertService.ConvertToBool("1") && ConvertService.ConvertToBool("True"));
            // Full-width letters, digits, the ideographic space and the full-width comma become
            // their ASCII forms.
            Assert.Equal("FD001 a,", GenericCommon.ConvertSBCCaseToDBCCase("ＦＤ００１　ａ，"));
            // A null table gives an empty table, not null.
            Assert.Empty(GenericCommon.GetDataTableSelectData(null, "Select").Rows);
            using (Ui ui = new Ui())
            {
                // The last argument is the posted state wanted; it matches for the posted
                // LB202611200001, and true comes back with no message.
                Assert.True(BusinessCommon.BillCheckIsPosed("LuckyBagRule", "LuckyBagRuleID", "LB202611200001", true));
                ui.Answer("OK", "OK");
                // A mismatch either way returns false and shows one message; the two expected
                // below are the only messages of the test.
                Assert.False(BusinessCommon.BillCheckIsPosed("LuckyBagRule", "LuckyBagRuleID", "LB202611200001", false));
                Assert.False(BusinessCommon.BillCheckIsPosed("LuckyBagRule", "LuckyBagRuleID", "LB202612010001", true));
                Assert.Equal(new[] { "单据已审核，不能进行此操作！", "单据未审核，不能进行此操作！" }, ui.Messages);
                // With no language text the id itself comes back.
                Assert.Equal("NoSuchText", LanguageManager.GetLanguage("Common", "NoSuchText"));
            }
        }
    }
}
