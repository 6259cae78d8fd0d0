using System;
using System.Collections.Generic;
using System.Data;
using Torvoza.Core;
using Torvoza.Report.Core;

namespace Torvoza.Eip
{
    /// <summary>
    /// Keeps a bill form's list (the find report) in step: queries it from the server and shows it.
    /// </summary>
    public class BillListController
    {
        public FormBillNormalEx Bill { get; set; }

        public ReportControl ReportControl { get; set; }

        /// <summary>Adds a tick column "Select" (first) for batch post and delete.</summary>
        public bool IsAddSelectField { get; set; }

        /// <summary>Asks the server for the bill's find report with the filter and shows it.</summary>
        public void Query(Dictionary<string, object> filter)
        {
            DataTable dt = Agent.Generic.FindReport(Bill.FindReportDll, Bill.FindReportModuleID, filter);
            if (IsAddSelectField)
            {
                DataColumn column = dt.Columns.Add("Select", typeof(bool));
                column.DefaultValue = false;
                column.SetOrdinal(0);
                foreach (DataRow row in dt.Rows)
                {
                    row[column] = false;
                }
                dt.AcceptChanges();
            }
            Bill.DataSource = dt;
            ReportControl.DataSource = dt;
        }

        /// <summary>
        /// Appends a row for a new bill to the list (the listed columns that the list has) and returns the
        /// list; null when there is no list.
        /// </summary>
        public DataTable BillListAddNewRow(DataTable dt, string id, string idField, string[] columns, object[] values)
        {
            if (dt == null)
            {
                return null;
            }
            DataRow row = dt.NewRow();
            for (int i = 0; i < columns.Length && i < values.Length; i++)
            {
                DataColumn column = dt.Columns[columns[i]];
                if (column != null)
                {
                    row[column] = values[i] == null || values[i] == DBNull.Value ? DBNull.Value
                        : Convert.ChangeType(values[i], column.DataType);
                }
            }
            dt.Rows.Add(row);
            return dt;
        }

        /// <summary>Releases the list.</summary>
        public void DropTempData()
        {
            if (Bill != null)
            {
                Bill.DataSource = null;
            }
            if (ReportControl != null && !ReportControl.IsDisposed)
            {
                ReportControl.DataSource = null;
            }
        }
    }
}
