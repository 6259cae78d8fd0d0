using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

namespace Torvoza.Report.Core
{
    /// <summary>A report list: a grid showing a DataTable, telling when its focused row changes.</summary>
    public class ReportControl : UserControl
    {
        readonly GridControl grid = new GridControl();
        readonly GridView view = new GridView { Name = "gridView1" };
        Color evenRowColor, oddRowColor;

        public delegate void FocusedRowChangedEvent(object sender, EventArgs e);

        /// <summary>Raised when the focused row of the list changes (also when the list is reloaded).</summary>
        public event FocusedRowChangedEvent FocusedRowChanged;

        public ReportControl()
        {
            grid.Dock = DockStyle.Fill;
            grid.MainView = view;
            grid.ViewCollection.Add(view);
            Controls.Add(grid);
            view.FocusedRowChanged += delegate { FocusedRowChanged?.Invoke(this, EventArgs.Empty); };
        }

        public GridView GridView { get { return view; } }

        public DataTable DataSource
        {
            get { return grid.DataSource as DataTable; }
            set { grid.DataSource = value; }
        }

        public string ColorIDFieldName { get; set; }
        public FilterPopupMode FilterPopupMode { get; set; }
        public bool HideRemoveColumn { get; set; }
        public bool ShowColumnChooser { get; set; }

        /// <summary>Back colour of the rows 0, 2, 4… (empty: the grid's).</summary>
        public Color EvenRowColor
        {
            get { return evenRowColor; }
            set { evenRowColor = value; grid.Grid.RowsDefaultCellStyle.BackColor = value; }
        }

        /// <summary>Back colour of the rows 1, 3, 5… (empty: the grid's).</summary>
        public Color OddRowColor
        {
            get { return oddRowColor; }
            set { oddRowColor = value; grid.Grid.AlternatingRowsDefaultCellStyle.BackColor = value; }
        }
    }
}
