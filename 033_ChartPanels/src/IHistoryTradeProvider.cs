/*
 * Keyed store of HistoryMyTrade values by long key. It can query trades between two DateTime
 * values, narrowed by two optional string sequences.
 */
using System;
using System.Collections.Generic;
using OBVENO.DataFeedsCore;
using Utils.Common.Logging;

internal interface IHistoryTradeProvider : IKeyedLookup<long, HistoryMyTrade>, IItemCollection<HistoryMyTrade>, IDataFeedBase, ILoggerSource
{
	IReadOnlyCollection<HistoryMyTrade> GetTrades(DateTime p0, DateTime p1, IEnumerable<string>? p2, IEnumerable<string>? p3);
}
