/*
 * Converts candle types and price-interval kinds into chart periods and localized labels, and
 * removes disallowed characters from symbol strings. The two switch methods map enum members one
 * to one and throw for any member they do not list. The symbol method uses a single static
 * compiled regex, which is built when the class is first initialized and never changed afterwards.
 */
using SyveFen;

using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.Localization;

using System;
using System.Text.RegularExpressions;

using BRARIVIA.Core.Candles;

internal static class ChartExtensions
{
    /// <summary>
    /// Matches any single character that is not a letter, digit, dot, underscore, percent sign or
    /// hyphen; IgnoreCase makes a-z cover capitals too.
    /// </summary>
    private static readonly Regex _customTypeDataSymbolSuffixRegex =
       new(@"[^a-z0-9\._%-]", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);

    /// <summary>
    /// Candle types without a case here, including any added to the enum later, throw
    /// ArgumentOutOfRangeException carrying the offending value.
    /// </summary>
    public static ChartPeriod ToChartPeriod(this CandleTypes candle)
    {
        switch (candle)
        {
            case CandleTypes.Minute1:
                return ChartPeriod.M1;
            case CandleTypes.Range:
                return ChartPeriod.Range;
            case CandleTypes.Second:
                return ChartPeriod.S1;
            case CandleTypes.Volume:
                return ChartPeriod.V;
            case CandleTypes.Minute3:
                return ChartPeriod.M3;
            case CandleTypes.Minute5:
                return ChartPeriod.M5;
            case CandleTypes.Minute10:
                return ChartPeriod.M10;
            case CandleTypes.Minute30:
                return ChartPeriod.M30;
            case CandleTypes.Minute15:
                return ChartPeriod.M15;
            case CandleTypes.Hour1:
                return ChartPeriod.H1;
            case CandleTypes.Hour2:
                return ChartPeriod.H2;
            case CandleTypes.Hour4:
                return ChartPeriod.H4;
            case CandleTypes.Day:
                return ChartPeriod.D1;
            case CandleTypes.Year:
                return ChartPeriod.Year;
            case CandleTypes.Week:
                return ChartPeriod.Week;
            case CandleTypes.Month:
                return ChartPeriod.Month;
            default:
                throw new ArgumentOutOfRangeException(nameof(candle), candle, null);
        }
    }
    /// <summary>
    /// Returns the text from the localization resources for each listed interval kind; any other
    /// value throws with no parameter name attached.
    /// </summary>
    public static string ToIntervalLabel(this AllPriceIntervals type)
    {
        switch (type)
        {
            case AllPriceIntervals.ContractValue:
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
    /// Removes every match, so "ES 03/25!" becomes "ES0325"; a null symbol makes Regex.Replace
    /// throw ArgumentNullException.
    /// </summary>
    public static string StripMatches(this string symbol)
    {
        return _customTypeDataSymbolSuffixRegex.Replace(symbol, string.Empty);
    }
}
