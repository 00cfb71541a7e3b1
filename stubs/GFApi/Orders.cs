// Stand-in for the GF API, which no registry serves: only the members the Gain Futures connector calls.
using System;

namespace GF.Api.Values.Orders
{
	public enum OrderType
	{
		Market,
		Limit,
		Stop,
		StopLimit,
		Bid,
		StopData,
		DiscoveryIP,
		OffBalance,
		OffExchange,
		OffExchangeStop,
		OffExchangeGuarantee,
		OffExchangeCdBMarketable,
		LimitFromOffExchangeShort
	}

	public enum OrderState
	{
		None,
		Placing,
		Placed,
		Modifying,
		Cancelling,
		Rejected,
		PartlyFilled,
		Filled,
		Replaced
	}

	[Flags]
	public enum OrderFlags
	{
		None = 0,
		GoodTillCanceled = 1,
		FillOrKill = 2
	}

	public enum OrderSide
	{
		Buy,
		Sell,
		Long,
		Short
	}
}

namespace GF.Api.Orders
{
	using GF.Api.Values.Orders;

	public interface IOrder
	{
		OrderType Type { get; }

		double? Price { get; }

		double? Price2 { get; }

		OrderState CurrentState { get; }

		int Quantity { get; }

		IFills Fills { get; }
	}

	public interface IFills
	{
		int TotalQuantity { get; }
	}
}

namespace GF.Api.Orders.Drafts
{
	using GF.Api.Values.Orders;

	/// <summary>Gathers a new order's type, prices, flags and end time.</summary>
	public sealed class OrderDraftBuilder
	{
		public OrderType Type { get; private set; }

		public double? Price { get; private set; }

		public double? Price2 { get; private set; }

		public OrderFlags Flags { get; private set; }

		public DateTime? End { get; private set; }

		public OrderDraftBuilder WithOrderType(OrderType type)
		{
			Type = type;
			return this;
		}

		public OrderDraftBuilder WithPrice(double price)
		{
			Price = price;
			return this;
		}

		public OrderDraftBuilder WithPrice2(double price)
		{
			Price2 = price;
			return this;
		}

		public OrderDraftBuilder WithFlags(OrderFlags flags)
		{
			Flags = flags;
			return this;
		}

		public OrderDraftBuilder WithEnd(DateTime end)
		{
			End = end;
			return this;
		}
	}
}

namespace GF.Api.Subscriptions.Doms
{
	using System.Collections.Generic;

	/// <summary>A contract's book: its bid and ask prices, each with its size at the same index.</summary>
	public interface IDom
	{
		DateTime LastUpdate { get; }

		IReadOnlyList<float> BidLevels { get; }

		IReadOnlyList<uint> BidSizes { get; }

		IReadOnlyList<float> AskLevels { get; }

		IReadOnlyList<uint> AskSizes { get; }
	}
}
