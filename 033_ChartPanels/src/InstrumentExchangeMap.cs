/*
 * Keyed collection of instrument-to-exchange links. Each link's Exchange property is filled by
 * looking up its ExchangeCode in the exchange catalog.
 */
using System.Runtime.InteropServices;
using OBVENO.DataFeedsCore;
using Utils.Common.Logging;

[Guid("85605602-F608-4BDA-A7C5-8ED1DBE131CD")]
sealed class InstrumentExchangeMap : RunningMaxTracker<string, InstrumentExchange>, ILookupMarker, IKeyedLookup<string, InstrumentExchange>, IItemCollection<InstrumentExchange>, IDataFeedBase, ILoggerSource
{
    public InstrumentExchangeMap(IEntityResolver resolver) : base(resolver, 1)
    {
        LoggerName = "InstrumentExchange Service";

        var exchange = this.GetPropertyMapping(_ => _.Exchange);
        // The catalog is cast to a string-keyed lookup of exchanges, and the link's ExchangeCode
        // is the key.
        exchange.From<IExchangeCatalog>((x, exchanges) => ((IKeyedLookup<string, Exchange>)exchanges).GetValue(x.ExchangeCode));
    }
}
