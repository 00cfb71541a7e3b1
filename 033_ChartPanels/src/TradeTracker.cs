/*
 * Combines the fills of several child orders into the state and one aggregate trade of a primary
 * order. OrderFillTracker receives the primary order, and child orders are registered with
 * AddOrder. UpdateOrderState and ApplyTrade are then called as the children change state and fill.
 * Both run under one lock and return true only when they change the primary's state or produce its
 * trade. TradeTracker keeps running totals over trades added one at a time to give a
 * volume-weighted average price.
 */
using OBVENO.DataFeedsCore;
using System;
using System.Collections.Generic;
using System.Linq;
using Utils.Common.Collections;

internal sealed class TradeTracker
{
    private decimal _averagePrice;

    private decimal _totalFillVolume;

    private decimal _totalFillAmount;

    private List<MyTrade> _orderFills = new List<MyTrade>();

    public List<MyTrade> GetTrades() => _orderFills;

    public void SetTrades(List<MyTrade> value) => _orderFills = value;

    public decimal GetTotalVolume() => _totalFillVolume;

    public void SetTotalVolume(decimal value) => _totalFillVolume = value;

    public decimal AveragePrice
    {
        get => _averagePrice;
        set => _averagePrice = value;
    }

    private decimal TotalFillAmount() => _totalFillAmount;

    private void SetTotalFillAmount(decimal value) => _totalFillAmount = value;

    public void AddTrade(MyTrade myTrade)
    {
        GetTrades().Add(myTrade);

        SetTotalVolume(GetTotalVolume() + myTrade.Volume);

        SetTotalFillAmount(TotalFillAmount() + myTrade.Volume * myTrade.Price);

        // Example: trades of 2 at 100 and 3 at 110 give an amount of 530 over a volume of 5, so
        // the average is 106. If the running volume is zero, the decimal division throws.
        AveragePrice = TotalFillAmount() / GetTotalVolume();

    }
}

public sealed class OrderFillTracker
{
    private Order _primaryOrder;

    private MyTrade _primaryOrderTradeEvent;

    private readonly object _lockObject = new object();

    private readonly Dictionary<Order, List<MyTrade>> _fillMyTradesByOrder = new Dictionary<Order, List<MyTrade>>();

    private readonly List<Order> _orders = new List<Order>();

    public OrderFillTracker(Order primaryOrder)
    {
        if (primaryOrder == null)
        {
            throw new ArgumentNullException(nameof(primaryOrder));
        }

        SetPrimaryOrder(primaryOrder);
    }

    public Order GetOrder() => _primaryOrder;

    private void SetPrimaryOrder(Order value) => _primaryOrder = value;

    public MyTrade GetLastTrade() => _primaryOrderTradeEvent;

    private void SetPrimaryOrderTradeEvent(MyTrade value) => _primaryOrderTradeEvent = value;

    public void AddOrder(Order order)
    {
        lock (_lockObject)
        {
            _orders.Add(order);
        }
    }

    public bool UpdateOrderState(Order order)
    {
        lock (_lockObject)
        {
            // All is true on an empty list, so with no children registered the primary turns
            // Active at once.
            if (GetOrder().State == OrderStates.None && _orders.All(o => o.State == OrderStates.Active))
            {
                GetOrder().State = OrderStates.Active;
                return true;
            }

            // Once the primary has failed, it stays failed and later updates change nothing.
            if (GetOrder().State == OrderStates.Failed)
            {
                return false;
            }

            if (order.State == OrderStates.Failed)
            {
                GetOrder().State = OrderStates.Failed;
                return true;
            }

            // The primary completes only when every registered child is Done.
            if (_orders.Any(o => o.State != OrderStates.Done))
            {
                return false;
            }


            // The parent takes the total Unfilled over all child orders, scaled from the children's
            // quantities (the parent's times each account ratio) back to the parent's.
            var childQuantity = _orders.Sum(o => o.QuantityToFill);
            // Example: primary quantity 10 and children of 20 and 30 with Unfilled 5 and 10 give
            // 15 * 10 / 50 = 3.
            GetOrder().Unfilled = childQuantity != 0 ? _orders.Sum(o => o.Unfilled) * GetOrder().QuantityToFill / childQuantity : 0;

            GetOrder().State = OrderStates.Done;

            return true;
        }
    }

    public bool ApplyTrade(MyTrade myTrade)
    {
        lock (_lockObject)
        {
            var order = myTrade.Order;

            var fillVolume = order.QuantityToFill - order.Unfilled;

            _fillMyTradesByOrder.GetOrAdd(myTrade.Order, _ => new List<MyTrade>()).Add(myTrade);

            // The trade is stored before this check, so it still counts toward later calls when
            // this returns false. A child with fills must be Done, and its recorded trades must
            // sum to its filled volume.
            if (fillVolume != 0 && (order.State != OrderStates.Done || fillVolume != _fillMyTradesByOrder[order].Sum(_ => _.Volume)))
            {
                return false;
            }

            // Every registered child needs at least one recorded trade before the aggregate is
            // built.
            if (_orders.Count != _fillMyTradesByOrder.Count)
            {
                return false;
            }

            // This rechecks every filled child, not only the one just traded, because another
            // child's state may have changed since its last trade.
            if (_orders.Where(_ => _.QuantityToFill - _.Unfilled != 0).Any(order => order.State != OrderStates.Done || order.QuantityToFill - order.Unfilled != _fillMyTradesByOrder[order].Sum(_ => _.Volume)))
            {
                return false;
            }

            // The price is the volume-weighted average over all children's trades. For example, 1
            // at 50 and 3 at 54 give 212 / 4 = 53.
            decimal totalAmount = 0, totalVolume = 0;

            foreach (var m in _fillMyTradesByOrder.SelectMany(_ => _.Value))
            {
                totalAmount += m.Price * m.Volume; totalVolume += m.Volume;
            }

            SetPrimaryOrderTradeEvent(
                new MyTrade
                    {
                        Portfolio = GetOrder().Portfolio,

                        Security = GetOrder().Security,

                        Order = GetOrder(),

                        OrderDirection = GetOrder().Direction,

                        Time = DateTime.UtcNow,

                        Price = totalVolume != 0 ? totalAmount / totalVolume : 0,

                        // The traded volume, scaled like Unfilled back to the parent's quantity.
                        Volume = totalVolume != 0 ? totalVolume * GetOrder().QuantityToFill / _orders.Sum(o => o.QuantityToFill) : 0
                    });

            // The aggregate trade replaces any earlier one and is read back through GetLastTrade.
            return true;
        }
    }


}
