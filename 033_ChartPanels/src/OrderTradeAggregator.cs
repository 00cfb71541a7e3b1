/*
 * Combines the fills of several child orders into one synthetic trade for a parent order, priced
 * from the legs of a spread. Register children with AddOrder and the parent with SetOrder, and set
 * context before calling CreateAggregateTrade. Reads and writes of the child table lock on that
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVENO.DataFeedsCore;

internal sealed class OrderTradeAggregator
{
	private Order _parentOrder;
	public SpreadSeries context;

	private readonly Dictionary<Order, TradeTracker> _childOrders =
		new Dictionary<Order, TradeTracker>();

	public Order GetOrder()
	{
		return _parentOrder;
	}

	public void SetOrder(Order order)
	{
		_parentOrder = order;
	}

	public void AddOrder(Order order)
	{
		lock (_childOrders)
		{
			if (!_childOrders.ContainsKey(order))
				_childOrders.Add(order, new TradeTracker());
		}
	}

	public MyTrade? CreateAggregateTrade(List<MyTrade> executions)
	{
		lock (_childOrders)
		{
			foreach (var execution in executions)
			{
				if (_childOrders.ContainsKey(execution.Order))
					_childOrders[execution.Order].AddTrade(execution);
			}

			foreach (var c in _childOrders)
			{
				// Returns null until every registered child is fully filled, meaning its tracked
				// volume equals its quantity to fill.
				if (c.Key.QuantityToFill != c.Value.GetTotalVolume())
					return null;
			}

			var specs = context.GetDepth();
			decimal res = 0;
			var resolver = BRARIVIA.Docking.Extensions.ResolveExtension.Resolve<IDataFeedHost>(this);
			foreach (var leg in specs.GetOrderSpecs())
			{
				var child = _childOrders.FirstOrDefault(c =>
					c.Key.Security.Code != null
					&& ReferenceEquals(((IFeedResolver)resolver).GetFeed(c.Key.Security), leg.Instrument));
				if (child.Value == null)
					return null;

				// Adds each leg's signed, weighted average price. Buying 2 at 100 and selling 1 at
				// 90, both with multiplier 1, gives 200 - 90 = 110.
				decimal quantity = leg.Quantity * Convert.ToDecimal(leg.Multiplier) * (leg.Direction == OrderDirections.Buy ? 1 : -1);
				res += quantity * child.Value.AveragePrice;
			}

			return new MyTrade()
			{
				Id = this.GetOrder().Id,
				Order = this.GetOrder(),
				OrderDirection = this.GetOrder().Direction,
				Portfolio = this.GetOrder().Portfolio,
				Price = res,
				Security = this.GetOrder().Security,
				Time = executions[executions.Count - 1].Time,
				Volume = this.GetOrder().QuantityToFill
			};
		}
	}
}
