using BRARIVIA.Core.DataProvider;

/// <summary>
/// The history provider that caches candles on disk; the cached history provider reads through it.
/// </summary>
internal interface ICachedCandlesSource : IHistoryMarketDataProvider
{
}
