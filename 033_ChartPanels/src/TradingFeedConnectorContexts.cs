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

	/// <summary>
	/// The session and the filter of a security search.
	/// </summary>
	private sealed class SearchRequest
	{
		public TradingFeedConnector Owner;
		public SecurityFilter Filter;
	}
}
