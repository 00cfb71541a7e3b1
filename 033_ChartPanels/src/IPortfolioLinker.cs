using OBVENO.DataFeedsCore;

/// <summary>
/// Adds a portfolio to the session's own list.
/// </summary>
public interface IPortfolioLinker
{
	void LinkPortfolio(Portfolio portfolio);
}
