namespace BRARIVIA.Cqg;

using OBVENO.DataFeedsCore;

/// <summary>
/// Gathers the depth levels of one market data message and gives them as one depth update: the
/// part's <see cref="MarketDepthCollector"/> under the names the connector calls.
/// </summary>
internal sealed class InvalidQuoteHelper
{
    private readonly MarketDepthCollector _collector = new();

    /// <summary>Starts a new message: levels set before are not given again.</summary>
    public void Reset() => _collector.Reset();

    /// <summary>Sets one level; a zero volume deletes it.</summary>
    public void SetPriceLevel(Security security, DateTime time, MarketDataType type, decimal price, decimal volume) =>
        _collector.Update(security, time, type, price, volume);

    /// <summary>The levels changed since <see cref="Reset"/>, or null when none was set.</summary>
    public ICollection<MarketDepth>? GetMarketDepth() => _collector.Flush();
}
