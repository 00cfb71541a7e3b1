using com.dxfeed.api.events;
using BRARIVIA.Core.Candles;

/// <summary>
/// Pairs a candle event with the request that produced it. Both are required and cannot change
/// afterwards.
/// </summary>
internal sealed class CandleUpdate : MarketEventBase
{
    /// <summary>Constructor</summary>
    /// <param name="request">A request of this candle</param>
    /// <param name="candle">Candle</param>
    public CandleUpdate(OuterCandlesRequest request, IDxCandle candle)
    {
        this.request = request ?? throw new ArgumentNullException(nameof(request));
        this.candle = candle ?? throw new ArgumentNullException(nameof(candle));
    }

    /// <summary>A wrapping candle</summary>
    public IDxCandle GetCandle() => this.candle;

    public OuterCandlesRequest GetRequest() => this.request;

    /// <summary>
    /// Both values are printed as 8-digit uppercase hex; for example, 255 becomes 000000FF.
    /// </summary>
    public override string ToString() => $"{GetCandle()} with request {
        GetRequest().RequestId:X8} for {GetRequest().GetHashCode():X8}";

    #region Private members

    /// <summary>A wrapping candle</summary>
    private readonly IDxCandle candle;

    /// <summary>A request of this candle</summary>
    private readonly OuterCandlesRequest request;

    #endregion
}
