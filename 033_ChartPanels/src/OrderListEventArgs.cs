/*
 * Event arguments that carry an order list; GetOrders returns the same list reference the
 * constructor received.
 */
using OBVENO.DataFeedsCore;
using System;
using System.Collections.Generic;

internal sealed class OrderListEventArgs : EventArgs
{
	private readonly IList<Order> _orders;

	public OrderListEventArgs(IList<Order> orders)
	{
		_orders = orders;
	}

	public IList<Order> GetOrders()
	{
		return _orders;
	}
}
