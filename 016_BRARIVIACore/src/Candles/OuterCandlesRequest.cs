using OBVENO.DataFeedsCore;
using BRARIVIA.Core.DataProvider.Requests;

namespace BRARIVIA.Core.Candles;

/// <summary>
/// A request for candles of one security to a connector that builds them itself. With no
/// <see cref="Stop"/> the candles run up to now. A price level above zero asks for candles
/// aggregated with their volume at each price level.
/// </summary>
public sealed class OuterCandlesRequest
{
    /// <summary>
    /// Requests for the same candle series: same security, candle type, period and price level,
    /// whatever their range.
    /// </summary>
    public static readonly IEqualityComparer<OuterCandlesRequest> DxFeedEqualityComparer = new SeriesEqualityComparer();

    public OuterCandlesRequest(DateTime startFrom, DateTime? stop, Security security, decimal priceLevel, CandleTypes candleType, decimal period, long requestId)
    {
        StartFrom = startFrom;
        Stop = stop;
        Security = security ?? throw new ArgumentNullException(nameof(security));
        PriceLevel = priceLevel;
        CandleType = candleType;
        Period = period;
        RequestId = requestId;
    }

    public OuterCandlesRequest(DateTime startFrom, Security security, decimal priceLevel, CandleTypes candleType, decimal period, long requestId)
        : this(startFrom, null, security, priceLevel, candleType, period, requestId)
    {
    }

    public DateTime StartFrom { get; }

    public DateTime? Stop { get; }

    public Security Security { get; }

    public decimal PriceLevel { get; }

    public CandleTypes CandleType { get; }

    public decimal Period { get; }

    public long RequestId { get; }

    public bool AggregatedCandles => PriceLevel > 0;

    /// <summary>
    /// Candles of one trade each.
    /// </summary>
    public bool IsSingleTick => CandleType == CandleTypes.Tick && Period == 1;

    public OuterCandlesRequest Clone() => new(StartFrom, Stop, Security, PriceLevel, CandleType, Period, RequestId);

    public OuterCandlesRequest CloneWithPriceLevel(decimal priceLevel) => new(StartFrom, Stop, Security, priceLevel, CandleType, Period, RequestId);

    public OuterCandlesRequest CloneWithRange(DateTime startFrom) => new(startFrom, Stop, Security, PriceLevel, CandleType, Period, RequestId);

    public OuterCandlesRequest CloneWithRange(DateTime startFrom, DateTime? stop) => new(startFrom, stop, Security, PriceLevel, CandleType, Period, RequestId);

    public override string ToString() => $"{Security} {CandleType} {Period} [{StartFrom} - {Stop}] level {PriceLevel} #{RequestId}";

    private sealed class SeriesEqualityComparer : IEqualityComparer<OuterCandlesRequest>
    {
        public bool Equals(OuterCandlesRequest x, OuterCandlesRequest y)
        {
            if (ReferenceEquals(x, y))
                return true;

            if (x is null || y is null)
                return false;

            return Equals(x.Security, y.Security) && x.CandleType == y.CandleType && x.Period == y.Period && x.PriceLevel == y.PriceLevel;
        }

        public int GetHashCode(OuterCandlesRequest obj) => HashCode.Combine(obj.Security, obj.CandleType, obj.Period, obj.PriceLevel);
    }
}
