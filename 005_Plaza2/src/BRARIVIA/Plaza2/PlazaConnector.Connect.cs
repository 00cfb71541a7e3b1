using System.Linq;

namespace BRARIVIA.Plaza2
{
    /// <summary>
    /// What starts the connector: its books' handlers, and the connect that writes its configuration, sets its
    /// tables, installs the router, and starts a replication client per stream group and, for orders, the
    /// transaction session.
    /// </summary>
    public partial class PlazaConnector
    {
        public PlazaConnector()
        {
            fortsAggr = new DepthAggregator();
            fortsAggr.AddUpdateHandler(ProcessMarketDepths);

            mcxAggr = new PriceDepthAggregator();
            mcxAggr.AddUpdateHandler(ProcessMarketDepths);

            fortsAggrFromOrderLog = new MarketDepthCache();
            fortsAggrFromOrderLog.AddDepthListener(ProcessMarketDepths);
            fortsAggrFromOrderLog.AddTradeListener(ProcessTick);
        }

        /// <summary>
        /// The clients report their states as messages; ProcessConnectionState raises Connected once every client
        /// and the session are active.
        /// </summary>
        protected override void OnConnect()
        {
            base.OnConnect();
            isConnecting = true;

            var path = SaveConfiguration();
            SetTables(path);

            if (UseRouter)
                InstallRouter(path);

            foreach (var group in Tables.GroupBy(scheme => scheme.Stream.GroupId))
            {
                var client = new Plaza2Client(this, Enqueue);
                client.Configure(path, Address, AppName + group.Key, false, null, group);
                adaptives.Add(client);
            }

            if (UseTransactions)
            {
                connection = new GatewaySession(this, Enqueue);
                connection.Connect(path, AppName, AppName, false, Key);
                connection.Start();
            }

            foreach (var client in adaptives.Cache)
                client.Start();
        }
    }
}
