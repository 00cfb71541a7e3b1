/*
 * Holds trades and answers queries over them by filtering the inherited Items by account, numeric
 * id, open volume, time window and security. The constructor links each trade's Order, Portfolio
 * and Security to repository lookups keyed by its AccountID, OrderId and SecurityId. Both public
 * period queries share one private filter and differ only in whether open trades are also
 * included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using OBVENO.DataFeedsCore;
using Utils.Common.Logging;

[Guid("220D420A-ACE8-4BBA-86F4-5A1C07EA74A9")]
internal sealed class TradeStore : RunningMaxTracker<string, MyTrade>, ITradeStore, IKeyedLookup<string, MyTrade>, IItemCollection<MyTrade>, IDataFeedBase, ILoggerSource
{
    public TradeStore(IEntityResolver resolver)
        : base(resolver, 1)
    {
        this.LoggerName = EmbeddedStringLoader.Lookup(1805347722);

        GetPropertyMapping(k => k.Order).From<IOrderRepository>((k, f) => f.FindOrder(k.AccountID, k.OrderId));
        GetPropertyMapping(k => k.Portfolio).From<IPortfolioRepository>((k, f) => ((IKeyedLookup<string, Portfolio>)f).GetValue(k.AccountID));
        GetPropertyMapping(k => k.Security).From<ISecurityRepository>((k, f) => ((IKeyedLookup<string, Security>)f).GetValue(k.SecurityId));
    }

    public IReadOnlyCollection<MyTrade> FindTradesByAccount(string connectionName)
    {
        return Items.Where(a => a.AccountID == connectionName).ToArray();
    }

    public IReadOnlyCollection<MyTrade> GetAllTrades()
    {
        // Despite the name, only trades with positive OpenVolume are returned.
        return Items.Where(a => a.OpenVolume > 0).ToArray();
    }

    public IReadOnlyCollection<MyTrade> FindTradesInPeriod(DateTime from, DateTime to, IEnumerable<string> accounts, IEnumerable<string> instruments)
    {
        return FindTradesInPeriod(from, to, false, accounts, instruments);
    }

    public IReadOnlyCollection<MyTrade> FindTradesInPeriodFiltered(DateTime from, DateTime to, IEnumerable<string> accounts, IEnumerable<string> instruments)
    {
        return FindTradesInPeriod(from, to, true, accounts, instruments);
    }

    public IReadOnlyCollection<MyTrade> FindTradesSince(string connectionName, long lastId)
    {
        // Every trade for this account must have an Id that parses as a long, or long.Parse
        // throws.
        return Items.Where(a => a.AccountID == connectionName && long.Parse(a.Id) > lastId).ToArray();
    }

    public MyTrade FindTrade(string connection, string entryId, bool isReal)
    {
        // Returns the first match on account and id, or null when none matches.
        return Items.FirstOrDefault(x => x.AccountID == connection && x.Id == entryId);
    }

    private IReadOnlyCollection<MyTrade> FindTradesInPeriod(DateTime from, DateTime to, bool openOnly,
        IEnumerable<string> accounts, IEnumerable<string> instruments)
    {
        // && binds tighter than ||, so with openOnly an open trade outside the window is still
        // kept. Both bounds are inclusive.
        var result = Items.Where(x => x.Time >= from && x.Time <= to || openOnly && x.OpenVolume > 0);
        // A null filter means no filtering, while an empty collection matches nothing.
        if (accounts != null)
            result = result.Where(x => accounts.Contains(x.AccountID));
        if (instruments != null)
            result = result.Where(x => instruments.Contains(x.SecurityId));

        return result.ToArray();
    }
}
