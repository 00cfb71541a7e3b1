/*
 * Exposes another trading manager's security, portfolio, T+ limits and position by reading them
 * from it on each access, while reporting no orders or own trades and letting order calls pass
 * without effect.
 */
using OBVENO.DataFeedsCore;
using OBVENO.Indicators;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class TradingManagerForwarder : ITradingManager
{
    /// <summary>
    /// Set once in the constructor and never null afterwards, so the pass-through properties need
    /// no checks.
    /// </summary>
    private readonly ITradingManager inner;

    public TradingManagerForwarder(ITradingManager tradingManager)
    {
        if ((object)tradingManager == null)
        {
            throw new ArgumentNullException(EmbeddedStringLoader.Lookup(1805375400));
        }
        inner = tradingManager;
    }

    public Security Security => inner.Security;

    public Portfolio Portfolio => inner.Portfolio;

    public TPlusLimits? TPlusLimit => inner.TPlusLimit;

    public Position Position => inner.Position;

    /// <summary>
    /// Always empty, whatever the wrapped manager holds; Orders below behaves the same way.
    /// </summary>
    public IEnumerable<MyTrade> MyTrades => Enumerable.Empty<MyTrade>();

    public IEnumerable<Order> Orders => Enumerable.Empty<Order>();

    public event Action<Security> SecuritySelected;

    public event Action<Portfolio> PortfolioSelected;

    public event Action<Portfolio> PortfolioChanged;

    public event Action<Position> PositionChanged;

    public event Action<Order> NewOrder;

    public event Action<Order> OrderChanged;

    public event Action<MyTrade> NewMyTrade;

    public event Action<Order, string> OrderRegisterFailed;

    public event Action<Order, string> OrderCancelFailed;

    public event Action<Order, Order, string> OrderModifyFailed;

    /// <summary>
    /// The wrapped manager is not called, so nothing is opened.
    /// </summary>
    public void OpenOrder(Order order, bool isReduceOnly = false)
    {
    }

    public void ModifyOrder(Order order, Order newOrder)
    {
    }

    public void CancelOrder(Order order)
    {
    }
}
