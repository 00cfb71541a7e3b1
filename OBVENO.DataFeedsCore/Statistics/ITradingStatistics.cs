namespace OBVENO.DataFeedsCore.Statistics
{
	using Utils.Common.Collections;

	/// <summary>
	/// Trading results of a period: the orders and fills, the round trips paired from the fills,
	/// the equity curve and the summary parameters, each a list the views watch.
	/// </summary>
	public interface ITradingStatistics
	{
		IMutableEnumerable<Order> Orders { get; }

		IMutableEnumerable<MyTrade> MyTrades { get; }

		IMutableEnumerable<HistoryMyTrade> HistoryMyTrades { get; }

		IMutableEnumerable<EquityValue> Equity { get; }

		IMutableEnumerable<IStatisticsParameterGroup> Statistics { get; }
	}
}
