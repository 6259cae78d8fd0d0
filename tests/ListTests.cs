/*
 * Drives the rule form's query list and the detail page reached from it through the Ui harness,
 * against three seeded rules. The first test checks which list columns show, how the bill-number
 * and date filters narrow the list, and that only the tick column takes edits. The second focuses
 * rows and checks the header fields, the status-bar operators and the two linked grids of bags and
 * their components. It then closes the form and checks that both data sources are released.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Torvoza.Core;
using Xunit;

namespace LuckyBagRule.Tests
{
    public class ListTests
    {
        [Fact]
        public void QueryListsRulesMatchingTheFilterReadOnlyButTheTick()
        {
            using (Ui ui = new Ui())
            {
                ui.Query();
                // The visible columns are compared in order, so hiding, adding or moving a column
                // fails here even if the rows are right.
                Assert.Equal("Select,单号,日期,生效日期,失效日期,审核,取消,备注", string.Join(",", ui.List().Columns.Where(c => c.Visible).Select(c => c.FieldName)));
                Assert.Equal("LB202611200001,LB202612010001,LB202612050001", RuleUi.Col(ui.List(), "单号"));
                Assert.Equal("True,False,False", RuleUi.Col(ui.List(), "审核"));
                // Writing "X" into the number cell must leave it unchanged while the tick below is
                // accepted, which proves that only Select can be edited.
                Ui.SetCell(ui.List(), 1, "单号", "X");
                Ui.SetCell(ui.List(), 1, "Select", true);
                Assert.Equal("LB202612010001 True", ui.List().GetRowCellValue(1, "单号") + " " + ui.List().GetRowCellValue(1, "Select"));
                ui.Query("LB202612050001");
                Assert.Equal("LB202612050001", RuleUi.Col(ui.List(), "单号"));
                // The middle rule is the only one of the three seeded rules kept by this date
                // range.
                ui.Query("", new DateTime(2026, 11, 21), new DateTime(2026, 12, 1));
                Assert.Equal("LB202612010001", RuleUi.Col(ui.List(), "单号"));
                // An unknown number empties the list and leaves no rule on the detail page, so
                // both the number box and the operator caption read as empty strings.
                ui.Query("LB209901010001");
                Assert.Equal(0, ui.List().RowCount);
                Assert.Equal("", ui.Id() + ui.Status(StatusbarItems.OperatorCaption));
            }
        }

        [Fact]
        public void FocusShowsRuleWithBagComponentsAndClosingReleasesList()
        {
            using (Ui ui = new Ui())
            {
                ui.Query();
                // The row header is clicked with mouse events rather than by setting the focus, so
                // the grid's own click path must load the third rule.
                Ui.ClickRowHeader(ui.List(), 2);
                Assert.Equal("LB202612050001 CJ-1205 2027-01-20 2027-02-28 春节福袋", string.Join(" ", new[] { "txtLuckyBagRuleID", "txtManual_ID", "dateTakeEffectDate", "dateLapseDate", "txtRemark" }.Select(n => ui.Field<TextEdit>(n).Text)));
                Assert.Equal("002/录入员 001/管理员", ui.Status(StatusbarItems.OperatorCaption) + " " + ui.Status(StatusbarItems.ModifyOperatorCaption));
                Assert.Equal("FD003", RuleUi.Col(ui.Bags(), "Goods_No"));
                // The component grid shows only the parts of the focused bag FD003, with the
                // quantity read beside each code.
                Assert.Equal("G1001 2,G1003 1", string.Join(",", Enumerable.Range(0, 2).Select(i => ui.Comps().GetRowCellValue(i, "Goods_No") + " " + ui.Comps().GetRowCellValue(i, "Quantity"))));
                ui.Focus(0);
                Assert.True(ui.Field<CheckEdit>("chkPosted").Checked);
                Assert.Equal("001/管理员", ui.Status(StatusbarItems.PosterCaption));
                ui.Focus(1);
                Assert.Equal("LB202612010001 ", ui.Id() + " " + ui.Status(StatusbarItems.PosterCaption));
                Assert.Equal("FD001,FD002", RuleUi.Col(ui.Bags(), "Goods_No"));
                Assert.Equal("G1001,G1003", RuleUi.Col(ui.Comps(), "Goods_No"));
                Ui.ClickRowHeader(ui.Bags(), 1);
                Assert.Equal("G1002,G1004", RuleUi.Col(ui.Comps(), "Goods_No"));
                // The control is fetched before closing because Field reads it from the form, and
                // DoEvents lets the close handlers run before the data sources are checked.
                var list = ui.Field<Torvoza.Report.Core.ReportControl>("reportControl1");
                ui.Form.Close();
                Application.DoEvents();
                Assert.True(list.DataSource == null && ui.Form.DataSource == null);
            }
        }
    }
}
