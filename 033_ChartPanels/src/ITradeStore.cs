/*
 * Adds trade queries on top of the keyed lookup and item collection. A caller can get trades by
 * account (passed as a connection name), all trades, trades in a period filtered by accounts and
 * instruments, or trades after a given id. One trade is found by connection, entry id and whether
 * it is real.
 */
using System;
using System.Collections.Generic;
using OBVENO.DataFeedsCore;
using Utils.Common.Logging;

/// <summary>
/// Stored own trades, looked up by account, period or id.
/// </summary>
internal interface ITradeStore : IKeyedLookup<string, MyTrade>, IItemCollection<MyTrade>, IDataFeedBase, ILoggerSource
{
	IReadOnlyCollection<MyTrade> FindTradesByAccount(string connectionName);

	IReadOnlyCollection<MyTrade> GetAllTrades();

	IReadOnlyCollection<MyTrade> FindTradesInPeriod(DateTime from, DateTime to, IEnumerable<string> accounts, IEnumerable<string> instruments);

	IReadOnlyCollection<MyTrade> FindTradesInPeriodFiltered(DateTime from, DateTime to, IEnumerable<string> accounts, IEnumerable<string> instruments);

	IReadOnlyCollection<MyTrade> FindTradesSince(string connectionName, long lastId);

	MyTrade FindTrade(string connection, string entryId, bool isReal);
}
