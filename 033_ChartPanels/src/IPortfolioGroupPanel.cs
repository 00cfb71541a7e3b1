using OBVENO.DataFeedsCore;

/// <summary>
/// The portfolios' sub-accounts as the local database registers them (PortfolioGroupPanel).
/// </summary>
internal interface IPortfolioGroupPanel : IItemCollection<PortfolioGroup>
{
}
