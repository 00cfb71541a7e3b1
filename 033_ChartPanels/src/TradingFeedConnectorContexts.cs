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
	/// The session and the filter of a security search.
	/// </summary>
	private sealed class SearchRequest
	{
		public TradingFeedConnector Owner;
		public SecurityFilter Filter;
	}
}
