/*
 * Keeps the user's historical trades keyed by a long. It resolves each trade's security and
 * portfolio through repository lookups keyed by the trade's ids. It answers history queries by
 * date overlap and optional account and security filters, returning the matches in close-time
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using OBVENO.DataFeedsCore;
using Utils.Common.Logging;

[Guid("E6D79994-F064-41E8-9EEF-0609C7F5A85E")]
internal sealed class HistoryMyTradeProvider : RunningMaxTracker<long, HistoryMyTrade>, IHistoryTradeProvider, IKeyedLookup<long, HistoryMyTrade>, IItemCollection<HistoryMyTrade>, IDataFeedBase, ILoggerSource
{
    public HistoryMyTradeProvider(IEntityResolver resolver)
        : base(resolver, 1)
    {
        LoggerName = "HistoryWorkspace";

        // Passes a starting value of 0 and a function that adds one to each value.
        Configure(0L, d => d + 1);

        this.GetPropertyMapping(d => d.Security)
           .From<ISecurityRepository>((d, s) => s.GetValue(d.SecurityId));

        this.GetPropertyMapping(d => d.Portfolio)
           .From<IPortfolioRepository>((d, s) => s.GetValue(d.AccountID));
    }

    /// <summary>
    /// A trade matches when its date span overlaps the range, that is, it opened on or before
    /// endDate and closed on or after startDate. A trade that opened before startDate but closed
    /// inside the range is therefore included. A null id list means no restriction, while an empty
    /// list excludes every trade.
    /// </summary>
    public IReadOnlyCollection<HistoryMyTrade> GetTradesByFilter(DateTime startDate, DateTime endDate, IEnumerable<string> accountIds, IEnumerable<string> securityIds)
    {
        var trades = Items.Where(d => d.OpenTime.Date <= endDate && d.CloseTime.Date >= startDate);
        if (accountIds != null)
            trades = trades.Where(d => accountIds.Contains(d.AccountID));
        if (securityIds != null)
            trades = trades.Where(d => securityIds.Contains(d.SecurityId));

        // Returns a materialized array sorted by close time, oldest first, so later changes to
        // Items do not affect it.
        return trades.OrderBy(d => d.CloseTime)
           .ToArray();
    }

    IReadOnlyCollection<HistoryMyTrade> IHistoryTradeProvider.GetTrades(DateTime startDate, DateTime endDate, IEnumerable<string> accountIds, IEnumerable<string> securityIds)
        => GetTradesByFilter(startDate, endDate, accountIds, securityIds);
}
