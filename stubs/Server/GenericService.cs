// Stand-in for the ERP application server: the generic service (users, rights, language texts,
// operation log, required fields, grid layouts, table data, the find report).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Torvoza.Server
{
    public class GenericService
    {
        private readonly AppServer _Server;

        internal GenericService(AppServer server)
        {
            _Server = server;
        }

        public bool IsPosted(string table, string idField, string id)
        {
            lock (_Server.Data)
            {
                DataRow row = AppServer.Rows(_Server.Table(table), idField, id).FirstOrDefault();
                return row != null && row["Posted"] != DBNull.Value && Convert.ToBoolean(row["Posted"]);
            }
        }

        public DateTime GetServerDate()
        {
            return DateTime.Now;
        }

        /// <summary>
        /// The table's listed fields (all when empty); where is a DataTable filter expression,
        /// optionally starting with AND, e.g. " AND ISNULL(ShutOut,0)=0".
        /// </summary>
        public DataSet GetTableData(string table, string fields, string where)
        {
            lock (_Server.Data)
            {
                DataTable source = _Server.Table(table);
                string filter = (where ?? "").Trim();
                if (filter.StartsWith("AND ", StringComparison.OrdinalIgnoreCase))
                {
                    filter = filter.Substring(4).Trim();
                }
                DataTable dt = Fields(AppServer.CopyRows(source, source.Select(filter)), fields);
                DataSet ds = new DataSet();
                ds.Tables.Add(dt);
                return ds;
            }
        }

        /// <summary>True when the table holds a row with that key (the table's first column).</summary>
        public bool BillExists(string table, string id)
        {
            lock (_Server.Data)
            {
                DataTable dt = _Server.Table(table);
                return AppServer.Rows(dt, dt.Columns[0].ColumnName, id).Any();
            }
        }

        /// <summary>The user's row (UserID, UserName), null when unknown.</summary>
        public DataRow GetUser(string userId)
        {
            lock (_Server.Data)
            {
                DataTable users = _Server.Table("Users");
                DataTable dt = AppServer.CopyRows(users, AppServer.Rows(users, "UserID", userId));
                return dt.Rows.Count > 0 ? dt.Rows[0] : null;
            }
        }

        public bool HasRight(string userId, string rightId)
        {
            lock (_Server.Data)
            {
                return AppServer.Rows(_Server.Table("UserRights"), "UserID", userId)
                    .Any(r => string.Equals(AppServer.Text(r["RightID"]), (rightId ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>The language text of the module and id, null when absent.</summary>
        public string GetLanguage(string moduleId, string id)
        {
            lock (_Server.Data)
            {
                DataRow row = AppServer.Rows(_Server.Table("Language"), "ModuleID", moduleId)
                    .FirstOrDefault(r => AppServer.Text(r["LanguageID"]) == (id ?? "").Trim());
                return row == null ? null : Convert.ToString(row["Text"]);
            }
        }

        public void WriteOperateLog(string userId, string fileName, string moduleName, string operate, string billId, string remark)
        {
            lock (_Server.Data)
            {
                _Server.Table("OperateLog").Rows.Add(userId, DateTime.Now, fileName, moduleName, operate, billId, remark);
                _Server.Save();
            }
        }

        /// <summary>The module's required editors (ModuleID, ControlName, Caption).</summary>
        public DataTable GetRequiredFields(string moduleId)
        {
            lock (_Server.Data)
            {
                DataTable dt = _Server.Table("RequiredFields");
                return AppServer.CopyRows(dt, AppServer.Rows(dt, "ModuleID", moduleId));
            }
        }

        /// <summary>The saved layout "Field:Width;Field:Width" of the form's view for the user, null when none.</summary>
        public string GetGridLayout(string formName, string userId, string viewName)
        {
            lock (_Server.Data)
            {
                DataRow row = AppServer.Rows(_Server.Table("GridLayout"), "FormName", formName)
                    .FirstOrDefault(r => AppServer.Text(r["UserID"]) == (userId ?? "").Trim()
                        && AppServer.Text(r["ViewName"]) == (viewName ?? "").Trim());
                return row == null ? null : Convert.ToString(row["Layout"]);
            }
        }

        /// <summary>
        /// The lucky-bag rule list (单号, 日期, 生效日期, 失效日期, 审核, 取消, 备注), filtered by
        /// "BillID" (exact, empty = any) and "DateFrom"/"DateTo" on 日期 (DBNull or absent = open).
        /// </summary>
        public DataTable FindReport(string reportDll, string reportModuleID, Dictionary<string, object> filter)
        {
            if (reportModuleID != "Torvoza.Fgs.DAL.LuckyBagRuleFind")
            {
                throw new Exception(string.Format("查询报表[{0}]不存在！", reportModuleID));
            }
            string billId = AppServer.Text(Value(filter, "BillID"));
            DateTime? from = Date(Value(filter, "DateFrom"));
            DateTime? to = Date(Value(filter, "DateTo"));
            DataTable dt = new DataTable("LuckyBagRuleFind");
            dt.Columns.Add("单号", typeof(string));
            dt.Columns.Add("日期", typeof(DateTime));
            dt.Columns.Add("生效日期", typeof(DateTime));
            dt.Columns.Add("失效日期", typeof(DateTime));
            dt.Columns.Add("审核", typeof(bool));
            dt.Columns.Add("取消", typeof(bool));
            dt.Columns.Add("备注", typeof(string));
            lock (_Server.Data)
            {
                foreach (DataRow r in _Server.Table("LuckyBagRule").Select("", "LuckyBagRuleID"))
                {
                    DateTime? date = Date(r["LuckyBagRule_Date"]);
                    if ((billId != "" && AppServer.Text(r["LuckyBagRuleID"]) != billId)
                        || (from.HasValue && (!date.HasValue || date.Value.Date < from.Value.Date))
                        || (to.HasValue && (!date.HasValue || date.Value.Date > to.Value.Date)))
                    {
                        continue;
                    }
                    dt.Rows.Add(r["LuckyBagRuleID"], r["LuckyBagRule_Date"], r["TakeEffectDate"], r["LapseDate"],
                        r["Posted"] == DBNull.Value ? false : r["Posted"], r["Cancel"] == DBNull.Value ? false : r["Cancel"], r["Remark"]);
                }
            }
            dt.AcceptChanges();
            return dt;
        }

        /// <summary>Goods not shut out whose number or name contains the text (any case).</summary>
        public DataTable GetGoodsList(string text)
        {
            string t = (text ?? "").Trim();
            lock (_Server.Data)
            {
                DataTable goods = _Server.Table("Goods");
                return Fields(AppServer.CopyRows(goods, goods.Rows.Cast<DataRow>().Where(r =>
                    !(r["ShutOut"] != DBNull.Value && Convert.ToBoolean(r["ShutOut"]))
                    && (AppServer.Text(r["Goods_No"]).IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0
                        || AppServer.Text(r["Goods_Name"]).IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0))),
                    "Goods_No,Goods_Name");
            }
        }

        /// <summary>The table cut to the comma-separated fields (the whole table when empty).</summary>
        internal static DataTable Fields(DataTable dt, string fields)
        {
            string[] names = (fields ?? "").Split(',').Select(f => f.Trim()).Where(f => f != "").ToArray();
            if (names.Length == 0)
            {
                return dt;
            }
            string missing = names.FirstOrDefault(f => !dt.Columns.Contains(f));
            if (missing != null)
            {
                throw new Exception(string.Format("表[{0}]中不存在字段[{1}]！", dt.TableName, missing));
            }
            return dt.DefaultView.ToTable(dt.TableName, false, names);
        }

        private static object Value(Dictionary<string, object> filter, string key)
        {
            object v;
            return filter != null && filter.TryGetValue(key, out v) ? v : null;
        }

        private static DateTime? Date(object value)
        {
            if (value is DateTime && (DateTime)value != DateTime.MinValue)
            {
                return (DateTime)value;
            }
            return null;
        }
    }
}
