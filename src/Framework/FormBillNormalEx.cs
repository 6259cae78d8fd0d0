using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTab;
using Torvoza.Core;

namespace Torvoza.Eip
{
    /// <summary>
    /// 单据窗体基类：上方工具栏、下方状态栏，中间“列表”与“单据”两页
    /// （派生窗体的设计器自己声明 components 字段，这里不能再声明同名字段）
    /// </summary>
    public class FormBillNormalEx : XtraForm
    {
        protected XtraTabControl xtraTabControl1;
        protected XtraTabPage xtraTabPage1;
        protected XtraTabPage xtraTabPage2;
        protected ImageList imageList1;
        protected PopupMenu popupMenu1;
        protected PopupMenu popupMenuContext;
        protected Bar barNavigation;
        protected Bar barStatus;

        public FormBillNormalEx()
        {
            imageList1 = new ImageList();
            imageList1.ColorDepth = ColorDepth.Depth32Bit;
            imageList1.ImageSize = new Size(16, 16);
            popupMenu1 = new PopupMenu();
            popupMenuContext = new PopupMenu();

            xtraTabPage1 = new XtraTabPage();
            xtraTabPage1.Name = "xtraTabPage1";
            xtraTabPage1.Text = "列表";
            xtraTabPage2 = new XtraTabPage();
            xtraTabPage2.Name = "xtraTabPage2";
            xtraTabPage2.Text = "单据";
            xtraTabControl1 = new XtraTabControl();
            xtraTabControl1.Name = "xtraTabControl1";
            xtraTabControl1.Dock = DockStyle.Fill;
            xtraTabControl1.TabPages.Add(xtraTabPage1);
            xtraTabControl1.TabPages.Add(xtraTabPage2);

            barNavigation = new Bar();
            barNavigation.Name = "barNavigation";
            barNavigation.Dock = DockStyle.Top;
            barNavigation.ImageList = imageList1;
            barStatus = new Bar();
            barStatus.Name = "barStatus";
            barStatus.Dock = DockStyle.Bottom;

            //停靠按 Z 序倒序进行：先加入的填充控件最后停靠，占据两条工具栏之间的区域
            SuspendLayout();
            Controls.Add(xtraTabControl1);
            Controls.Add(barStatus);
            Controls.Add(barNavigation);
            ResumeLayout(false);

            CurrentEditStatus = EditStatus.FormFocus;
        }

        /// <summary>
        /// 当前编辑状态
        /// </summary>
        public EditStatus CurrentEditStatus { get; set; }

        /// <summary>
        /// 列表页的查询结果
        /// </summary>
        public DataTable DataSource { get; set; }

        /// <summary>
        /// 是否显示右键菜单
        /// </summary>
        public bool ShowContextMenu { get; set; }

        public virtual string FindReportDll
        {
            get { return ""; }
        }

        public virtual string FindReportModuleID
        {
            get { return ""; }
        }

        /// <summary>
        /// A TableLayoutPanel cell given to two controls goes as in .NET: the control added last keeps it and the
        /// other moves to the next free cell (Mono does the reverse, squeezing the form's bag grid into the button row).
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            foreach (TableLayoutPanel panel in Panels(this))
            {
                var taken = new System.Collections.Generic.HashSet<int>();
                for (int i = panel.Controls.Count - 1; i >= 0; i--)
                {
                    TableLayoutPanelCellPosition p = panel.GetCellPosition(panel.Controls[i]);
                    int cell = p.Row * panel.ColumnCount + p.Column;
                    while (p.Row >= 0 && p.Column >= 0 && !taken.Add(cell))
                    {
                        cell++;
                        panel.SetCellPosition(panel.Controls[i], new TableLayoutPanelCellPosition(cell % panel.ColumnCount, cell / panel.ColumnCount));
                    }
                }
            }
            base.OnLoad(e);
        }

        private static System.Collections.Generic.IEnumerable<TableLayoutPanel> Panels(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is TableLayoutPanel) yield return (TableLayoutPanel)c;
                foreach (TableLayoutPanel p in Panels(c)) yield return p;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                imageList1.Dispose();
                popupMenu1.Dispose();
                popupMenuContext.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
