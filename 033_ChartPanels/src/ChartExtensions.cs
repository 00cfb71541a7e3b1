using SyveFen;

using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.Localization;

using System;
using System.Text.RegularExpressions;

using BRARIVIA.Core.Candles;

internal static class ChartExtensions
{
    /// <summary>
    /// Any character other than ASCII letters, digits, dot, underscore, percent or hyphen matches;
    /// IgnoreCase lets the a-z range also cover upper case, and CultureInvariant keeps that
    /// independent of the current culture.
    /// </summary>
    private static readonly Regex _customTypeDataSymbolSuffixRegex =
       new(@"[^a-z0-9\._%-]", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

    /// <summary>
    /// Every candle type must have a case here; a value with no case throws rather than falling
    /// back to a default period.
    /// </summary>
    public static ChartPeriod ToChartPeriod(this CandleTypes candle)
    {
        switch (candle)
        {
            case CandleTypes.M1:
                return ChartPeriod.M1;
            case CandleTypes.Range:
                return ChartPeriod.Range;
            case CandleTypes.Seconds:
                return ChartPeriod.Seconds;
            case CandleTypes.Volume:
                return ChartPeriod.Volume;
            case CandleTypes.M3:
                return ChartPeriod.M3;
            case CandleTypes.M5:
                return ChartPeriod.M5;
            case CandleTypes.M30:
                return ChartPeriod.M30;
            case CandleTypes.M15:
                return ChartPeriod.M15;
            case CandleTypes.H1:
                return ChartPeriod.H1;
            case CandleTypes.H2:
                return ChartPeriod.H2;
            case CandleTypes.H4:
                return ChartPeriod.H4;
            case CandleTypes.D1:
                return ChartPeriod.D1;
            case CandleTypes.W1:
                return ChartPeriod.W1;
            default:
                // Reports the offending value, so an unmapped candle type shows up in the
                // exception message.
                throw new ArgumentOutOfRangeException(nameof(candle), candle, null);
        }
    }
    /// <summary>
    /// Returns the localized label for each interval range; adding an interval value without a case
    /// here makes this throw.
    /// </summary>
    public static string ToIntervalLabel(this AllPriceIntervals type)
    {
        switch (type)
        {
            case AllPriceIntervals.Contract:
                return Strings.ContractValue;
            case AllPriceIntervals.CurrentMonth:
                return Strings.CurrentMonthValue;
            case AllPriceIntervals.CurrentWeek:
                return Strings.CurrentWeekValue;
            case AllPriceIntervals.CurrentDay:
                return Strings.CurrentDayValue;
            case AllPriceIntervals.LastDay:
                return Strings.LastDayValue;
            case AllPriceIntervals.LastWeek:
                return Strings.LastWeekValue;
            case AllPriceIntervals.LastMonth:
                return Strings.LastMonthValue;
            case AllPriceIntervals.Custom:
                return Strings.CustomValue;

            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Removes every matched character, for example "ES.Z4/CME" becomes "ES.Z4CME". A symbol made
    /// only of disallowed characters becomes an empty string.
    /// </summary>
    public static string StripMatches(this string symbol)
    {
        return _customTypeDataSymbolSuffixRegex.Replace(symbol, string.Empty);
    }
}
