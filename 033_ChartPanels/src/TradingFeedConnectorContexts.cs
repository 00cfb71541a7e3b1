using System.Collections.Generic;
using OBVENO.DataFeedsCore;

internal sealed partial class TradingFeedConnector
{
	/// <summary>
	/// The session and the portfolio a position subscription is made for.
	/// </summary>
	private sealed class PortfolioContext
	{
		public TradingFeedConnector Owner;
		public Portfolio TargetPortfolio;
	}

	private sealed partial class OrderMatchFilter
	{
		public Order TargetOrder;
	}

	/// <summary>
	/// Matches an order id list against the OCO group of one order.
	/// </summary>
	private sealed class OcoGroupMatcher
	{
		public Order TargetOrder;

		internal bool MatchesOcoGroup(string id)
			=> id == TargetOrder.OCOGroup;
	}

	/// <summary>
	/// Reports an order cancelled, off the caller's thread.
	/// </summary>
	private sealed class CancelContext
	{
		public TradingFeedConnector owner;
		public string accountId;
		public Order order;

		internal void ExecuteOrderCancel()
			=> owner.CancelOrder2(accountId, order);
	}

	/// <summary>
	/// Reports an order rejected with its message, off the caller's thread.
	/// </summary>
	private sealed class OrderUpdateClosure
	{
		public TradingFeedConnector owner;
		public string accountId;
		public Order order;

		internal void ApplyPortfolioUpdate()
			=> owner.RejectOrder(accountId, order);
	}

	/// <summary>
	/// One account of a grouped portfolio, matched to a loaded portfolio by account id.
	/// </summary>
	private sealed class PortfolioGroupContext
	{
		public PortfolioGroup TargetGroup;

		internal bool MatchesAccountId(Portfolio portfolio)
			=> portfolio.AccountID == TargetGroup.AccountId;
	}

	/// <summary>
	/// Matches a spread's security by the spread's name.
	/// </summary>
	private sealed class InstrumentNameFilter
	{
		public SpreadSeries instrument;

		internal bool MatchesInstrument(HedgeFlattener record)
			=> record.Instrument == instrument.Name;
	}

	/// <summary>
	/// The locally held stop orders on one feed's securities and those a tick batch triggered;
	/// a triggered stop goes to the broker as a market order.
	/// </summary>
	private sealed class OrderSecurityFilter
	{
		public TradingFeedConnector owner;
		public List<Security> securities;
		public List<Order> orders;

		internal bool MatchesOrderSecurity(Order order)
			=> securities.Contains(order.Security);

		internal void RegisterOrders2()
		{
			foreach (var order in orders)
			{
				order.Type = OrderTypes.Market;
				owner.RegisterOrder(order);
			}
		}
	}

	/// <summary>
	/// The session and the filter of a security search.
	/// </summary>
	private sealed class SearchRequest
	{
		public TradingFeedConnector Owner;
		public SecurityFilter Filter;
	}
}
