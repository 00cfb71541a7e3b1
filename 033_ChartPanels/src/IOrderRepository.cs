/*
 * Order store keyed by long id, with lookups by account, by time range with optional account and
 * security filters, and by account plus id.
 */
using System;
using System.Collections.Generic;
using OBVENO.DataFeedsCore;
using Utils.Common.Logging;

internal interface IOrderRepository : IKeyedLookup<long, Order>, IItemCollection<Order>, IDataFeedBase, ILoggerSource
{
	IReadOnlyCollection<Order> GetOrders(string accountId);

	IReadOnlyCollection<Order> GetOrders(DateTime from, DateTime to, IEnumerable<string>? accounts, IEnumerable<string>? securities);

	Order? FindOrder(string accountId, long orderId, bool extended);

	Order? FindOrder(string accountId, string orderId);
}
