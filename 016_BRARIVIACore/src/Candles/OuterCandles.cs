/*
 * Pairs a candle request with the candles a connector built for it; the constructor throws
 * ArgumentNullException when either the request or the list is null.
 */
namespace BRARIVIA.Core.Candles;

/// <summary>
/// Candles that a connector built for a request.
/// </summary>
public sealed class OuterCandles
{
    public OuterCandles(OuterCandlesRequest outerCandlesRequest, List<VolumeCandle> candles)
    {
        OuterCandlesRequest = outerCandlesRequest ?? throw new ArgumentNullException(nameof(outerCandlesRequest));
        // The list is stored as the same reference, so any later change the caller makes to it
        // shows through Candles.
        Candles = candles ?? throw new ArgumentNullException(nameof(candles));
    }

    public OuterCandlesRequest OuterCandlesRequest { get; }

    public List<VolumeCandle> Candles { get; }
}
