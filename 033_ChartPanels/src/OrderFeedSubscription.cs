/*
 * Presents the connector's orders as an observable collection. Enumeration reads the connector's
 * current Orders, while connector callbacks are relayed as Added, raised once per order in a
 * batch, and as Changed, and any portfolio update from the session raises Cleared. Dispose
 * detaches all three handlers on its first call, and later calls do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OBVENO.DataFeedsCore;
using Utils.Common.Collections;

internal sealed class OrderFeedSubscription : IMutableEnumerable<Order>, IDisposable
{
    private readonly IDataFeedSession _session;
    private readonly IDataFeedConnector _connector;
    private bool _disposed;

    public OrderFeedSubscription(IDataFeedSession session, IDataFeedConnector connector)
    {
        _session = session;
        _connector = connector;
        // Handlers are attached here, so events can arrive as soon as construction ends; they stay
        // attached until Dispose.
        connector.NewOrders += new Action<IEnumerable<Order>>(OnNewOrders);
        connector.OrderChanged += new Action<Order>(OnOrderChanged);
        session.SubscribePortfolios(new Action<Portfolio>(OnPortfolioChanged));
    }

    private void OnNewOrders(IEnumerable<Order> orders)
    {
        foreach (Order order in orders)
            Added?.Invoke(order);
    }

    private void OnOrderChanged(Order order)
    {
        Changed?.Invoke(order);
    }

    private void OnPortfolioChanged(Portfolio portfolio)
    {
        Cleared?.Invoke();
    }

    public IEnumerator<Order> GetEnumerator()
    {
        return _connector.Orders.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public event Action<Order> Added;

    public event Action<Order> Changed;

    public event Action<Order> Removed;

    public event Action Cleared;

    public void Dispose()
    {
        if (_disposed)
            return;
        _disposed = true;
        // Fresh delegates still detach the original handlers, because delegates bound to the same
        // method and instance compare equal.
        _connector.NewOrders -= new Action<IEnumerable<Order>>(OnNewOrders);
        _connector.OrderChanged -= new Action<Order>(OnOrderChanged);
        _session.UnsubscribePortfolios(new Action<Portfolio>(OnPortfolioChanged));
    }
}
