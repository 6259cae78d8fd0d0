// Stand-in for the ERP application server: the lucky-bag rule service (rule header LuckyBagRule,
// bags LuckyBagRuleGoods, bag components LuckyBagRuleGoodsList).
using System;
using System.Data;
using System.Linq;

namespace Torvoza.Server
{
    public class LuckyBagRuleService
    {
        const string MAIN = "LuckyBagRule";
        const string BAGS = "LuckyBagRuleGoods";
        const string LIST = "LuckyBagRuleGoodsList";
        const string ID = "LuckyBagRuleID";
        // Header fields only the server sets: an update keeps them, a new rule starts them afresh.
        static readonly string[] ServerFields = { ID, "Posted", "PostedDate", "PostUser", "Cancel", "CancelDate",
            "CancelUser", "Operator", "Input_Date", "ModifyOperator", "ModifyDate" };
        static readonly string[,] UserNames = { { "Operator", "OperatorUserName" }, { "ModifyOperator", "ModifyUserName" },
            { "PostUser", "PostUserName" }, { "CancelUser", "CancelUserName" } };

        private readonly AppServer _Server;

        internal LuckyBagRuleService(AppServer server)
        {
            _Server = server;
        }

        /// <summary>The rule with its bags and components; the same tables without rows for an empty or unknown id.</summary>
        public DataSet SelectByID(string id)
        {
            lock (_Server.Data)
            {
                DataSet ds = new DataSet(MAIN);
                DataTable main = AppServer.CopyRows(_Server.Table(MAIN), AppServer.Rows(_Server.Table(MAIN), ID, id));
                for (int i = 0; i < UserNames.GetLength(0); i++)
                {
                    main.Columns.Add(UserNames[i, 1], typeof(string));
                    foreach (DataRow r in main.Rows)
                    {
                        DataRow user = AppServer.Rows(_Server.Table("Users"), "UserID", AppServer.Text(r[UserNames[i, 0]])).FirstOrDefault();
                        r[UserNames[i, 1]] = user == null ? (object)DBNull.Value : user["UserName"];
                    }
                }
                main.AcceptChanges();
                ds.Tables.Add(main);
                ds.Tables.Add(AppServer.CopyRows(_Server.Table(BAGS), AppServer.Rows(_Server.Table(BAGS), ID, id)));
                ds.Tables.Add(AppServer.CopyRows(_Server.Table(LIST), AppServer.Rows(_Server.Table(LIST), ID, id)));
                return ds;
            }
        }

        /// <summary>
        /// Saves the rule: a new one (isUpdate false, also a copy) gets a new number, the operator and the
        /// input date; an update replaces header and details of id and records the modifier. Returns the number.
        /// </summary>
        public string Save(DataSet ds, bool isUpdate, string id, string user)
        {
            DataRow source = ds == null || ds.Tables[MAIN] == null ? null
                : ds.Tables[MAIN].Rows.Cast<DataRow>().FirstOrDefault(r => r.RowState != DataRowState.Deleted);
            if (source == null)
            {
                throw new Exception("没有需要保存的单据数据！");
            }
            lock (_Server.Data)
            {
                try
                {
                    return Save(source, ds, isUpdate, id, user);
                }
                catch
                {
                    _Server.Data.RejectChanges();
                    throw;
                }
            }
        }

        private string Save(DataRow source, DataSet ds, bool isUpdate, string id, string user)
        {
            DataTable main = _Server.Table(MAIN);
            DateTime now = DateTime.Now;
            DataRow row;
            if (isUpdate)
            {
                row = Find(id);
                if (Convert.ToBoolean(row["Posted"]))
                {
                    throw new Exception(string.Format("单据[{0}]已审核，不能修改！", row[ID]));
                }
                row["ModifyOperator"] = user;
                row["ModifyDate"] = now;
            }
            else
            {
                row = main.NewRow();
                row[ID] = NewID(now);
                row["Posted"] = false;
                row["Cancel"] = false;
                row["Operator"] = user;
                row["Input_Date"] = now;
                main.Rows.Add(row);
            }
            foreach (DataColumn c in main.Columns)
            {
                if (!ServerFields.Contains(c.ColumnName) && source.Table.Columns.Contains(c.ColumnName))
                {
                    row[c] = source[c.ColumnName];
                }
            }
            if (row["LuckyBagRule_Date"] == DBNull.Value)
            {
                row["LuckyBagRule_Date"] = now.Date;
            }
            string number = AppServer.Text(row[ID]);
            ReplaceDetails(BAGS, ds.Tables[BAGS], number);
            ReplaceDetails(LIST, ds.Tables[LIST], number);
            _Server.Save();
            return number;
        }

        public void Post(string id, string user)
        {
            lock (_Server.Data)
            {
                DataRow row = Find(id);
                if (Convert.ToBoolean(row["Posted"]))
                {
                    throw new Exception(string.Format("单据[{0}]已审核，不能重复审核！", row[ID]));
                }
                row["Posted"] = true;
                row["PostUser"] = user;
                row["PostedDate"] = DateTime.Now;
                _Server.Save();
            }
        }

        public void Cancel(string id, string user)
        {
            lock (_Server.Data)
            {
                DataRow row = Find(id);
                if (!Convert.ToBoolean(row["Posted"]))
                {
                    throw new Exception(string.Format("单据[{0}]未审核，不能取消！", row[ID]));
                }
                if (Convert.ToBoolean(row["Cancel"]))
                {
                    throw new Exception(string.Format("单据[{0}]已取消，不能重复取消！", row[ID]));
                }
                row["Cancel"] = true;
                row["CancelUser"] = user;
                row["CancelDate"] = DateTime.Now;
                _Server.Save();
            }
        }

        public void DeleteByID(string id, string user)
        {
            lock (_Server.Data)
            {
                DataRow row = Find(id);
                if (Convert.ToBoolean(row["Posted"]))
                {
                    throw new Exception(string.Format("单据[{0}]已审核，不能删除！", row[ID]));
                }
                string number = AppServer.Text(row[ID]);
                foreach (string name in new[] { BAGS, LIST, MAIN })
                {
                    foreach (DataRow r in AppServer.Rows(_Server.Table(name), ID, number).ToList())
                    {
                        r.Delete();
                    }
                }
                _Server.Save();
            }
        }

        /// <summary>The stored rule; an unknown id is refused. Empty flags read as false.</summary>
        private DataRow Find(string id)
        {
            DataRow row = AppServer.Rows(_Server.Table(MAIN), ID, id).FirstOrDefault();
            if (row == null)
            {
                throw new Exception(string.Format("单据[{0}]不存在！", id));
            }
            foreach (string flag in new[] { "Posted", "Cancel" })
            {
                if (row[flag] == DBNull.Value)
                {
                    row[flag] = false;
                }
            }
            return row;
        }

        /// <summary>"LB" + yyyyMMdd + a 4-digit sequence, one above the day's highest.</summary>
        private string NewID(DateTime date)
        {
            string prefix = "LB" + date.ToString("yyyyMMdd");
            int last = _Server.Table(MAIN).Rows.Cast<DataRow>()
                .Select(r => AppServer.Text(r[ID]))
                .Where(s => s.Length == prefix.Length + 4 && s.StartsWith(prefix, StringComparison.Ordinal))
                .Select(s => { int n; return int.TryParse(s.Substring(prefix.Length), out n) ? n : 0; })
                .DefaultIfEmpty(0).Max();
            return prefix + (last + 1).ToString("0000");
        }

        /// <summary>Replaces the stored detail rows of the rule with the given rows (those with a goods number).</summary>
        private void ReplaceDetails(string name, DataTable source, string number)
        {
            DataTable table = _Server.Table(name);
            foreach (DataRow r in AppServer.Rows(table, ID, number).ToList())
            {
                r.Delete();
            }
            if (source == null)
            {
                return;
            }
            foreach (DataRow s in source.Rows)
            {
                if (s.RowState == DataRowState.Deleted || !source.Columns.Contains("Goods_No") || AppServer.Text(s["Goods_No"]) == "")
                {
                    continue;
                }
                DataRow row = table.NewRow();
                foreach (DataColumn c in table.Columns)
                {
                    if (c.ColumnName != ID && source.Columns.Contains(c.ColumnName))
                    {
                        row[c] = s[c.ColumnName];
                    }
                }
                row[ID] = number;
                table.Rows.Add(row);
            }
        }
    }
}
