/*
 * Groups the engine parameters with fixed connection-point names for time and sales, market data,
 * history, P&L, aggregated data and client creation, all held in public mutable fields.
 */
namespace BRARIVIA.Rithmic
{
    using com.omnesys.rapi;

    public class RithmicConnectionParams
    {
        public REngineParams ConnectionParams;
        public string TimeSalesConnectPoint = "ResponseListenerConnectionPoint";
        public string MarketDataConnectPoint = "MarketDataListenerConnectionPoint";
        public string HistoryConnectPoint = "OrderPlant_IceMsgHandler";
        public string PnLConnectPoint = "PnLAndPositionUpdates";
        public string AggregatedMarketDataConnectPoint = "Aggregated";
        public string ConnectPoint = "ClientCreateConnectionPoint";
    }
}
