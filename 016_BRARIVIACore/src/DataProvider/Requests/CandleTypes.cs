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
    Renko
}
