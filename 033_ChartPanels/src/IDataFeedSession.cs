/*
 * One facade over a data feed connection that also resolves feeds and securities, links
 * portfolios, handles trades and processes orders. On top of those roles it adds subscriptions for
 * positions and portfolios, portfolio selection and refresh, and per-portfolio or per-connector
 * settings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using OBVENO.DataFeedsCore;
using BRARIVIA.Controls.Chart.TimeFrameSelector;
using BRARIVIA.Core;
using BRARIVIA.Core.Candles;
using Utils.Common.Logging;

public interface IDataFeedSession : IDataFeedHost, IDataFeedConnector, ILoggerSource, IPortfolioSymbols, IFeedResolver, ISecurityResolver, IPortfolioLinker, ITradeHandler, IOrderProcessor, ISupportChangePosition
{
	/// <summary>
	/// Subscribe and Unsubscribe come in pairs for each event kind; positions arrive as a batch,
	/// portfolios one at a time.
	/// </summary>
	void SubscribePositions(Action<IEnumerable<Position>> handler);

	void UnsubscribePositions(Action<IEnumerable<Position>> handler);

	void SubscribePortfolios(Action<Portfolio> handler);

	void UnsubscribePortfolios(Action<Portfolio> handler);

	void SubscribePortfolioUpdates(Action<Portfolio> handler);

	void UnsubscribePortfolioUpdates(Action<Portfolio> handler);

	void Connect2();

	void Disconnect3();

	void ClosePositions2(IEnumerable<Position> positions);

	bool HasPortfolio(Portfolio portfolio);

	/// <summary>
	/// The licence answer for placing orders on this portfolio; false refuses them.
	/// </summary>
	bool IsOrderCreationAvailable(Portfolio portfolio);

	Task RefreshPortfolioAsync(Portfolio portfolio);

	void SelectPortfolio(Portfolio portfolio);

	IEnumerable<Portfolio> GetPortfolios2(InstrumentFeed feed);

	/// <summary>
	/// Try pattern: the bool result says whether candleProvider was set for this feed and time
	/// frame.
	/// </summary>
	bool TryGetCandleProvider(InstrumentFeed feed, TimeFrameParameters parameters, out ICandleProvider candleProvider);

	IEnumerable<TPlusLimits> GetTPlusLimits(Security security, Portfolio portfolio);

	/// <summary>
	/// The result is nullable, unlike GetTPlusLimits, so callers must handle a missing value.
	/// </summary>
	TPlusLimits? GetTPlusLimit(Security security, Portfolio portfolio);

	bool CanHandleTrade(MyTrade trade);

	/// <summary>
	/// Both overloads may return null, so check before using the settings.
	/// </summary>
	IConnectorSettings? GetSettings(Portfolio portfolio);

	IConnectorSettings? GetSettings(IDataFeedConnector connector);
}
