using BRARIVIA.Bittrex.Rest.Base;

namespace BRARIVIA.Bittrex.Rest.V1_1.Commands.Public;

/// <summary>
/// The markets (pairs) the exchange trades.
/// </summary>
internal class GetMarketCommand : CommandBase<Base.Market>
{
    public GetMarketCommand() : base("getmarkets", ApiVersionKind.Version1_1, ApiSection.Public)
    {
    }
}

/// <summary>
/// The last day's summary of every market.
/// </summary>
internal class GetMarketSummariesCommand : CommandBase<MarketSummaries>
{
    public GetMarketSummariesCommand() : base("getmarketsummaries", ApiVersionKind.Version1_1, ApiSection.Public)
    {
    }
}
