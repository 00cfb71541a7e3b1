namespace BRARIVIA.Core.DataProvider.Requests;

/// <summary>
/// Members carry no explicit values, so reordering them changes their numbers.
/// </summary>
public enum CandleTypes
{
    TimeFrame,
    Tick,
    RangeX,
    RangeZ,
    Range,
    Volume,
    Delta,
    Seconds,
    ReversalX,
    CalbeVan,
    CumulativeTrades,
    RangeXV,
    RangeUS,
    BTK,
    Renko,

    // The dxFeed connector's (021) names: its price candles are time-frame candles, its trades candles are the
    // seconds candles the platform asks volume profiles with; the rest it names but the platform does not ask.
    Quotes,
    GroupQuotes,
    TradesByMagicHandler,
    MarketDepth,
    Momentum,
    RenkoUsingRange,
    Custom,
    Unknown,

    // Time-frame candles by their length, as the platform's chart periods name them.
    S5,
    S10,
    S15,
    S30,
    M1,
    M3,
    M5,
    M15,
    M30,
    H1,
    H2,
    H4,
    D1,
    W1,

    // The chart's own period names (ChartExtensions.ToChartPeriod): the lengths above under their long names,
    // and the periods no length above covers.
    Second,
    Minute10,
    Month,
    Year,
    Minute1 = M1,
    Minute3 = M3,
    Minute5 = M5,
    Minute15 = M15,
    Minute30 = M30,
    Hour1 = H1,
    Hour2 = H2,
    Hour4 = H4,
    Day = D1,
    Week = W1,

    HighLowLast = TimeFrame,
    Time = TimeFrame,
    Minutes = TimeFrame,
    Trades = Seconds,
    RenkoUsingTick = Renko,
}
