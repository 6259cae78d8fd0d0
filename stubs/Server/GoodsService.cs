// Stand-in for the ERP application server: the goods service.
using System;
using System.Data;
using System.Linq;

namespace Torvoza.Server
{
    public class GoodsService
    {
        private readonly AppServer _Server;

        internal GoodsService(AppServer server)
        {
            _Server = server;
        }

        /// <summary>The goods with that number (any case), with the listed fields (all when empty).</summary>
        public DataTable Select(string goodsNo, string unused, string fields)
        {
            lock (_Server.Data)
            {
                DataTable goods = _Server.Table("Goods");
                string no = (goodsNo ?? "").Trim();
                DataTable dt = AppServer.CopyRows(goods, goods.Rows.Cast<DataRow>()
                    .Where(r => string.Equals(AppServer.Text(r["Goods_No"]), no, StringComparison.OrdinalIgnoreCase)));
                return GenericService.Fields(dt, fields);
            }
        }
    }
}
