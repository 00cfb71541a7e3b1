/*
 * Stores orders keyed by long in a base repository type. Each order's Portfolio is resolved from
 * the portfolio repository by account, and its Security from the security repository by security
 * identifier. Two indexes find an order by account plus order identifier, or by account plus
 * external identifier. The listing queries filter the stored items. The date-range query also
 * narrows by optional sets of accounts and securities before sorting by time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using OBVENO.DataFeedsCore;
using JetBrains.Annotations;

[Guid("D62BA8FB-2A4C-442D-B86F-3994323626AC")]
[PublicAPI]
internal sealed class OrderRepository : RunningMaxTracker<long, Order>, IOrderRepository
{
    public OrderRepository(IEntityResolver resolver) : base(resolver, 1)
    {
        LoggerName = "orders";

        GetPropertyMapping(x => x.Portfolio)
            .From<IPortfolioRepository>((x, portfolios) => ((IKeyedLookup<string, Portfolio>)portfolios).GetValue(x.AccountID));

        GetPropertyMapping(x => x.Security)
            .From<ISecurityRepository>((x, securities) => ((IKeyedLookup<string, Security>)securities).GetValue(x.SecurityId));

        // Reading
        RegisterIndex(x => new OrderByOrderIdKey
        {
            AccountId = x.AccountID,
            OrderId = x.Id
        });

        RegisterIndex(x => new OrderByExtIdKey
        {
            AccountId = x.AccountID,
            ExtId = x.ExtId
        });
    }

    public Order? FindOrder(string accountId, long extId, bool isProtect)
    {
        return FindByIndex(new OrderByExtIdKey
        {
            AccountId = accountId,
            ExtId = extId
        });
    }

    public Order? FindOrder(string accountId, string orderId)
    {
        return FindByIndex(new OrderByOrderIdKey
        {
            AccountId = accountId,
            OrderId = orderId
        });
    }

    [SuppressMessage("ReSharper", "ReturnTypeCanBeEnumerable.Global")]
    [ItemNotNull]
    public IReadOnlyCollection<Order> GetOrders(string accountId)
    {
        return Items.Where(x => x.AccountID == accountId).ToArray();
    }

    [ItemNotNull]
    public IReadOnlyCollection<Order> GetOrders(DateTime from, DateTime to, [CanBeNull] IEnumerable<string>? accountIds, [CanBeNull] IEnumerable<string>? securityIds)
    {
        // The lower bound compares the full timestamp, but the upper bound compares only the
        // order's date. A midnight to therefore covers its whole day: with to at 5 March 00:00, an
        // order at 5 March 14:30 is kept.
        var items = Items
            .Where(x => x.Time >= from && x.Time.Date <= to)
            ;

        // A null filter leaves that dimension unrestricted, while an empty sequence excludes every
        // order.
        if (accountIds != null)
        {
            items = items.Where(x => accountIds.Contains(x.AccountID));
        }

        if (securityIds != null)
        {
            items = items.Where(x => securityIds.Contains(x.SecurityId));
        }

        return items
            .OrderBy(x => x.Time)
            .ToArray();
    }

    private sealed class OrderByExtIdKey
    {
        public string AccountId { get; set; }

        public long ExtId { get; set; }
    }

    private sealed class OrderByOrderIdKey
    {
        public string AccountId { get; set; }

        public string OrderId { get; set; }
    }
}
