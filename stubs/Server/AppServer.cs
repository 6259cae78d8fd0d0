// Stand-in for the ERP application server: one DataSet holds the server's tables, loaded from the
// work file when it exists (else from the seed file) and written back to the work file after every change.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace Torvoza.Server
{
    public class AppServer
    {
        private readonly string _WorkFile;

        public AppServer(string seedFile, string workFile)
        {
            _WorkFile = workFile;
            string file = !string.IsNullOrEmpty(workFile) && File.Exists(workFile) ? workFile : seedFile;
            if (!File.Exists(file))
            {
                throw new FileNotFoundException("服务器数据文件不存在：" + file, file);
            }
            Data = new DataSet("Server");
            Data.ReadXml(file, XmlReadMode.ReadSchema);
            Data.AcceptChanges();
            LuckyBagRule = new LuckyBagRuleService(this);
            Generic = new GenericService(this);
            Goods = new GoodsService(this);
        }

        public DataSet Data { get; private set; }
        public LuckyBagRuleService LuckyBagRule { get; private set; }
        public GenericService Generic { get; private set; }
        public GoodsService Goods { get; private set; }

        /// <summary>The server's table; an unknown name is refused.</summary>
        internal DataTable Table(string name)
        {
            DataTable dt = Data.Tables[name ?? ""];
            if (dt == null)
            {
                throw new Exception(string.Format("服务器中不存在表[{0}]！", name));
            }
            return dt;
        }

        /// <summary>Rows whose column equals the value (text compared trimmed, ordinal).</summary>
        internal static IEnumerable<DataRow> Rows(DataTable dt, string column, string value)
        {
            string v = (value ?? "").Trim();
            return dt.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted
                && Convert.ToString(r[column]).Trim() == v);
        }

        /// <summary>An empty copy of the table holding copies of the given rows.</summary>
        internal static DataTable CopyRows(DataTable dt, IEnumerable<DataRow> rows)
        {
            DataTable copy = dt.Clone();
            foreach (DataRow r in rows)
            {
                copy.ImportRow(r);
            }
            copy.AcceptChanges();
            return copy;
        }

        internal static string Text(object value)
        {
            return value == null || value == DBNull.Value ? "" : Convert.ToString(value).Trim();
        }

        internal void Save()
        {
            Data.AcceptChanges();
            if (string.IsNullOrEmpty(_WorkFile))
            {
                return;
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(_WorkFile));
            Directory.CreateDirectory(dir);
            string tmp = _WorkFile + ".tmp";
            Data.WriteXml(tmp, XmlWriteMode.WriteSchema);
            if (File.Exists(_WorkFile))
            {
                File.Delete(_WorkFile);
            }
            File.Move(tmp, _WorkFile);
        }
    }
}
