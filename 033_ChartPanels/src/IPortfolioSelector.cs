/*
 * Exposes the selected Portfolio, read-only.
 */
using OBVENO.DataFeedsCore;

internal interface IPortfolioSelector
{
	Portfolio SelectedPortfolio { get; }
}
