/*
 * Checks the state the form starts in: the nine toolbar captions in order, the two tab pages with
 * the first one selected, and the status-bar labels. A second test shows that building the form
 * with a rule number opens the second tab with that rule and its two bags loaded.
 */
using System.Linq;
using DevExpress.XtraTab;
using Torvoza.Core;
using Xunit;

namespace LuckyBagRule.Tests
{
    public class StartTests
    {
        [Fact]
        public void FormStartsWithToolbarTabsAndStatusBar()
        {
            using (Ui ui = new Ui())
            {
                // The captions pair with the toolbar items by position, so both arrays must keep
                // the same order.
                string[] captions = { "新增", "修改", "删除", "保存", "撤消", "审核", "复制", "取消", "导入" };
                ToolbarItems[] items = { ToolbarItems.New, ToolbarItems.Modify, ToolbarItems.Delete, ToolbarItems.Save, ToolbarItems.Cancel, ToolbarItems.Post, ToolbarItems.Copy, ToolbarItems.CancelBill, ToolbarItems.Import };
                Assert.Equal(captions, items.Select(i => ui.Item(i).Caption).ToArray());
                XtraTabControl tabs = ui.Field<XtraTabControl>("xtraTabControl1");
                Assert.Equal(2, tabs.TabPages.Count);
                Assert.Equal(0, tabs.SelectedTabPageIndex);
                Assert.Equal("操作员:", ui.Status(StatusbarItems.Operator));
                Assert.Equal("取消日期:", ui.Status(StatusbarItems.CancelBillDate));
            }
        }

        [Fact]
        public void StartWithRuleNumberShowsThatRule()
        {
            // Passing a number takes the form's other constructor, which must load the rule before
            // Show returns.
            using (Ui ui = new Ui(billID: "LB202612010001"))
            {
                Assert.Equal(1, ui.Field<XtraTabControl>("xtraTabControl1").SelectedTabPageIndex);
                Assert.Equal("LB202612010001", ui.Field<DevExpress.XtraEditors.TextEdit>("txtLuckyBagRuleID").Text);
                Assert.Equal(2, ui.Field<Torvoza.Controls.DevGridView>("gvGoodsDetail").RowCount);
            }
        }
    }
}
