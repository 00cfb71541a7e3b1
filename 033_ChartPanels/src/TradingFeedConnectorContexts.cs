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
	/// The session and the filter of a security search.
	/// </summary>
	private sealed class SearchRequest
	{
		public TradingFeedConnector Owner;
		public SecurityFilter Filter;
	}
}
