using System;
using System.Collections.Generic;
using OBVENO.DataFeedsCore;

namespace OBVENO.Indicators
{
    /// <summary>
    /// The chart's trading: its instrument and account, their orders, own trades and position,
    /// and the order actions an indicator may take.
    /// </summary>
    public interface ITradingManager
    {
        Security Security { get; }

        Portfolio Portfolio { get; }

        TPlusLimits? TPlusLimit { get; }

        Position Position { get; }

        IEnumerable<MyTrade> MyTrades { get; }

        IEnumerable<Order> Orders { get; }

        event Action<Security> SecuritySelected;

        event Action<Portfolio> PortfolioSelected;

        event Action<Portfolio> PortfolioChanged;

        event Action<Position> PositionChanged;

        event Action<Order> NewOrder;

        event Action<Order> OrderChanged;

        event Action<MyTrade> NewMyTrade;

        event Action<Order, string> OrderRegisterFailed;

        event Action<Order, string> OrderCancelFailed;

        event Action<Order, Order, string> OrderModifyFailed;

        void OpenOrder(Order order, bool isReduceOnly = false);

        void ModifyOrder(Order order, Order newOrder);

        void CancelOrder(Order order);
    }
}
