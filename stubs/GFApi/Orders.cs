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
		Replaced,
		Cancelled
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
	using System.Collections.Generic;
	using GF.Api.Values.Orders;

	public interface IOrder
	{
		int ID { get; }

		OrderSide Side { get; }

		OrderType Type { get; }

		double? Price { get; }

		double? Price2 { get; }

		OrderState CurrentState { get; }

		int Quantity { get; }

		IFills Fills { get; }
	}

	/// <summary>An order's fills so far.</summary>
	public interface IFills : IEnumerable<IFill>
	{
		int TotalQuantity { get; }
	}

	public interface IFill
	{
		int ID { get; }

		DateTime Timestamp { get; }

		double Price { get; }

		int Quantity { get; }
	}
}

namespace GF.Api.Orders.Drafts
{
	using GF.Api.Values.Orders;

	/// <summary>A new order as it goes to the server.</summary>
	public sealed class OrderDraft
	{
		public int AccountID { get; set; }

		public int ContractID { get; set; }

		public OrderSide Side { get; set; }

		public int Quantity { get; set; }

		public OrderType Type { get; set; }

		public double? Price { get; set; }

		public double? Price2 { get; set; }

		public OrderFlags Flags { get; set; }

		public DateTime? End { get; set; }
	}

	/// <summary>Gathers a new order's account, contract, side, quantity, type, prices, flags and end time.</summary>
	public sealed class OrderDraftBuilder
	{
		public int AccountID { get; private set; }

		public int ContractID { get; private set; }

		public OrderSide Side { get; private set; }

		public int Quantity { get; private set; }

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

		public OrderDraftBuilder WithAccountID(int accountID)
		{
			AccountID = accountID;
			return this;
		}

		public OrderDraftBuilder WithContractID(int contractID)
		{
			ContractID = contractID;
			return this;
		}

		public OrderDraftBuilder WithSide(OrderSide side)
		{
			Side = side;
			return this;
		}

		public OrderDraftBuilder WithQuantity(int quantity)
		{
			Quantity = quantity;
			return this;
		}

		public OrderDraft Build() => new OrderDraft
		{
			AccountID = AccountID,
			ContractID = ContractID,
			Side = Side,
			Quantity = Quantity,
			Type = Type,
			Price = Price,
			Price2 = Price2,
			Flags = Flags,
			End = End,
		};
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
