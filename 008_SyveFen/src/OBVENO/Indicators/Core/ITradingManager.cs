using System;
using System.Collections.Generic;
using OBVENO.DataFeedsCore;

namespace OBVENO.Indicators
{
    /// <summary>
    /// Trading of one chart: its instrument, account and position, the orders and own trades on
    /// them, and order placing (the platform's chart trader; an indicator trades through it).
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
