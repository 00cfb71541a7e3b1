/*
 * Portfolio store keyed by string that can mark a portfolio active or inactive and remove it.
 */
using OBVENO.DataFeedsCore;
using Utils.Common.Logging;

internal interface IPortfolioRepository : IKeyedLookup<string, Portfolio>, IItemCollection<Portfolio>, IDataFeedBase, ILoggerSource
{
	void SetPortfolioActive(Portfolio portfolio, bool isActive);

	void RemovePortfolio(Portfolio portfolio);
}
