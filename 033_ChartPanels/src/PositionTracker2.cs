/*
 * Keeps one position for a portfolio and security in step with fills from linked orders.
 * LinkOrders maps each linked order to a shared OrderFillTracker for its parent order, and
 * GetMatchingOrder and ApplyTrade look up fills through that map. Trades go into a MyTradeQueue
 * whose volume and average price are copied onto the position. Realized and unrealized PnL are
 * then rebuilt from the tracked positions, scaled by each account's ratio.
 */
using System.Collections.Generic;
using System.Linq;
using OBVENO.DataFeedsCore;
using OBVENO.DataFeedsCore.Statistics;
using Utils.Common;
using Utils.Common.Collections;

internal sealed class PositionTracker2
{
    private readonly TradingSession _session;
    private readonly IdGenerator _idGenerator;
    private readonly Portfolio _portfolio;
    private readonly Security _security;
    private readonly Position _position;
    private readonly HashSet<string> _accountSecurityKeys;
    private readonly HashSet<Position> _trackedPositions;
    private bool _flag;
    private readonly Dictionary<Order, OrderFillTracker> _trackers = new Dictionary<Order, OrderFillTracker>();
    private readonly MyTradeQueue _tradeQueue = new MyTradeQueue();

    public PositionTracker2(TradingSession session, IdGenerator idGenerator, Position position)
    {
        _session = session;
        _idGenerator = idGenerator;
        _position = position;
        // Set before any trade is processed, so the position's average price is taken as
        // calculated from the trades fed in below.
        GetPosition().AveragePriceValueType = PositionAveragePriceValueTypes.CalculatedByTrades;
        _portfolio = position.Portfolio;
        _security = position.Security;
        _accountSecurityKeys = new HashSet<string>();
        _trackedPositions = new HashSet<Position>();
    }

    /// <summary>
    /// Tracks the orders of a grouped account on one security, starting from a flat position.
    /// </summary>
    public PositionTracker2(TradingSession session, IdGenerator idGenerator, Portfolio portfolio, Security security)
        : this(session, idGenerator, new Position { Portfolio = portfolio, Security = security, AccountID = portfolio.AccountID, SecurityId = security.SecurityId })
    {
    }

    public Portfolio GetPortfolio()
    {
        return _portfolio;
    }

    public Security Security => _security;

    public Position GetPosition()
    {
        return _position;
    }

    public HashSet<string> GetAccountSecurityKeys()
    {
        return _accountSecurityKeys;
    }

    public HashSet<Position> GetTrackedPositions()
    {
        return _trackedPositions;
    }

    public bool GetFlag()
    {
        return _flag;
    }

    public void SetFlag(bool value)
    {
        _flag = value;
    }

    /// <summary>
    /// All linked orders share one tracker built around the parent order. Dictionary.Add throws if
    /// a linked order is already a key, so an order cannot be linked twice.
    /// </summary>
    public void LinkOrders(Order order, IEnumerable<Order> linkedOrders)
    {
        var tracker = new OrderFillTracker(order);

        foreach (var linkedOrder in linkedOrders)
        {
            // The key is the account ID and security ID joined with no separator.
            GetAccountSecurityKeys().Add(linkedOrder.AccountID + linkedOrder.SecurityId);
            tracker.AddOrder(linkedOrder);
            _trackers.Add(linkedOrder, tracker);
        }
    }

    /// <summary>
    /// Only the queue is advanced here. The position's volume, price and PnL are refreshed on the
    /// next ProcessTrade or ApplyTrade.
    /// </summary>
    public void ProcessTrades(IEnumerable<MyTrade> trades)
    {
        foreach (var trade in trades)
            _tradeQueue.Process(trade);
    }

    public void ProcessTrade(MyTrade trade)
    {
        _tradeQueue.Process(trade);
        GetPosition().Volume = _tradeQueue.Volume;
        GetPosition().AveragePrice = _tradeQueue.AveragePrice;
        RecalculatePnL();
        // Fresh IDs are assigned to the trade and its order only after the trade has been
        // processed.
        trade.Id = _idGenerator.GetString();
        trade.Order.ExtId = _idGenerator.GetLong();
        trade.Order.Id = _idGenerator.GetString();
    }

    public bool ContainsOrder(Order order)
    {
        return _trackers.ContainsKey(order);
    }

    /// <summary>
    /// Matches on the parent order by reference, not by equality, and returns an array snapshot of
    /// the linked orders.
    /// </summary>
    public IEnumerable<Order> GetLinkedOrders(Order order)
    {
        return _trackers
            .Where(pair => ReferenceEquals(pair.Value.GetOrder(), order))
            .Select(pair => pair.Key)
            .ToArray();
    }

    public Order GetMatchingOrder(Order order)
    {
        var tracker = _trackers.TryGetValue(order);

        if (tracker == null)
            return null;

        // The parent order is returned only when the tracker reports that this linked order's
        // state update took effect.
        if (!tracker.UpdateOrderState(order))
            return null;

        return tracker.GetOrder();
    }

    public MyTrade ApplyTrade(MyTrade trade)
    {
        var tracker = _trackers.TryGetValue(trade.Order);

        if (tracker == null)
            return null;

        // The tracker may reject the trade, and then nothing is updated. Otherwise the tracker's
        // last trade, not the incoming one, is processed and returned.
        if (!tracker.ApplyTrade(trade))
            return null;

        _tradeQueue.Process(tracker.GetLastTrade());
        GetPosition().Volume = _tradeQueue.Volume;
        GetPosition().AveragePrice = _tradeQueue.AveragePrice;
        RecalculatePnL();
        tracker.GetLastTrade().Id = _idGenerator.GetString();
        return tracker.GetLastTrade();
    }

    public void TrackPosition(Position position)
    {
        GetTrackedPositions().Add(position);
        RecalculatePnL();
    }

    private void RecalculatePnL()
    {
        var realizedPnL = 0m;
        var unrealizedPnL = 0m;

        // Each tracked position contributes its per-unit PnL times this position's volume and its
        // account's ratio. For example, with own volume 10, ratio 0.5, tracked volume 4 and
        // realized PnL 8, it adds 10 × 0.5 × 8 / 4 = 10.
        foreach (var trackedPosition in GetTrackedPositions())
        {
            var group = GetPortfolio().Accounts.FirstOrDefault(g => g.AccountId == trackedPosition.AccountID);

            // Positions whose account is not among the portfolio's accounts are skipped.
            if (group == null)
                continue;

            // A tracked position with zero volume contributes nothing, which avoids a division by
            // zero.
            realizedPnL += trackedPosition.Volume != 0m
                ? GetPosition().Volume * (decimal)group.Ratio * trackedPosition.RealizedPnL / trackedPosition.Volume
                : 0m;

            unrealizedPnL += trackedPosition.Volume != 0m
                ? GetPosition().Volume * (decimal)group.Ratio * trackedPosition.UnrealizedPnL / trackedPosition.Volume
                : 0m;
        }

        GetPosition().RealizedPnL = realizedPnL;
        GetPosition().UnrealizedPnL = unrealizedPnL;
    }
}
