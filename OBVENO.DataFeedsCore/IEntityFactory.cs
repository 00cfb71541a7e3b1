namespace OBVENO.DataFeedsCore
{
    /// <summary>
    /// Creates the platform's entities for a data feed (a connector hands it out as its Factory).
    /// </summary>
    public interface IEntityFactory
    {
        Trade CreateTrade();

        MarketDepth CreateMarketDepth();
    }
}
