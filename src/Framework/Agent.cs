using System;
using System.IO;
using Torvoza.Server;

namespace Torvoza.Core
{
    /// <summary>
    /// The client's handle on the application server (here the stand-in in stubs/Server).
    /// </summary>
    public static class Agent
    {
        private static AppServer _Server;

        /// <summary>Starts the server: seed ServerSeed.xml beside the Stubs assembly, data kept in workFile.</summary>
        public static void Connect(string workFile)
        {
            string seed = Path.Combine(Path.GetDirectoryName(new Uri(typeof(AppServer).Assembly.CodeBase).LocalPath), "ServerSeed.xml");
            _Server = new AppServer(seed, workFile);
        }

        public static LuckyBagRuleService LuckyBagRule
        {
            get { return Server.LuckyBagRule; }
        }

        public static GenericService Generic
        {
            get { return Server.Generic; }
        }

        public static GoodsService Goods
        {
            get { return Server.Goods; }
        }

        private static AppServer Server
        {
            get
            {
                if (_Server == null)
                {
                    throw new InvalidOperationException("尚未连接应用服务器！");
                }
                return _Server;
            }
        }
    }
}
