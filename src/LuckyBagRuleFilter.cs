/*
 * A filter bar with three captioned editors laid out left to right. GetFilter returns their
 * contents as a dictionary that callers can read by key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Torvoza.Eip
{
    /// <summary>
    /// The rule list's filter panel: bill number, date from, date to.
    /// </summary>
    public class LuckyBagRuleFilter : XtraUserControl
    {
        public readonly TextEdit txtBillID = new TextEdit { Name = "txtBillID" };
        public readonly DateEdit deDateFrom = new DateEdit { Name = "deDateFrom" };
        public readonly DateEdit deDateTo = new DateEdit { Name = "deDateTo" };

        public LuckyBagRuleFilter()
        {
            AddField("单号", txtBillID, 150);
            AddField("日期从", deDateFrom, 130);
            AddField("到", deDateTo, 130);
        }

        public DataTable dtFilter { get; set; }

        public object FilterData { get; set; }

        public string ModuleID { get; set; }

        public string UserID { get; set; }

        /// <summary>The filter: "BillID" (trimmed text), "DateFrom", "DateTo" (dates, DBNull when empty).</summary>
        public Dictionary<string, object> GetFilter()
        {
            return new Dictionary<string, object>
            {
                { "BillID", (txtBillID.Text ?? "").Trim() },
                { "DateFrom", DateOf(deDateFrom) },
                { "DateTo", DateOf(deDateTo) }
            };
        }

        private static object DateOf(DateEdit edit)
        {
            // A DateTime of MinValue is treated as empty and becomes DBNull. Any other value has
            // its time part dropped.
            return edit.DateTime == DateTime.MinValue ? DBNull.Value : (object)edit.DateTime.Date;
        }

        /// <summary>Places a caption and its editor to the right of the previous pair.</summary>
        private void AddField(string caption, Control editor, int width)
        {
            // Each pair starts 24 pixels to the right of the last control added, and the first
            // pair starts at 12. For example, txtBillID with a 36-pixel label spans 50 to 200, so
            // the next label starts at 224.
            int left = Controls.Count == 0 ? 12 : Controls[Controls.Count - 1].Right + 24;
            Label label = new Label { Text = caption + "：", AutoSize = true, Left = left, Top = 15 };
            Controls.Add(label);
            // The editor is placed 2 pixels past the label's preferred width, at top 12, which is
            // 3 pixels above the label.
            editor.SetBounds(left + label.PreferredWidth + 2, 12, width, 21);
            Controls.Add(editor);
        }
    }
}
