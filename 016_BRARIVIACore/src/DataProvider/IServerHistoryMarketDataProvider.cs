namespace BRARIVIA.Core.DataProvider;

/// <summary>
/// The history provider that asks the platform's market-data servers.
/// </summary>
public interface IServerHistoryMarketDataProvider : IHistoryMarketDataProvider
{
}
