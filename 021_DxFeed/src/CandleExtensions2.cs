/*
 * Converts dxFeed candle events into VolumeCandle objects and per-price PriceInfo entries, and
 * turns a trading-hours schedule into WorkingTime ranges. Every candle path maps NaN fields to
 * zero through ToDecimalOrDefault. It then takes between volume as total volume minus bid and ask
 * volume, clamped at zero. The price-level methods update an existing PriceInfo at the open price
 * in place and add a new one only when none is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.dxfeed.api.events;
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.Models;
using BRARIVIA.DxFeed.Schedule;

internal static class CandleExtensions2
{
    #region VolumeCandle

    /// <summary>
    /// Writes the receiver's open price, bid, ask and tick counts into vCandleFrom's price level at
    /// that open price, so only the target candle changes.
    /// </summary>
    public static void CopyVolumeCandle(this VolumeCandle vCandle, VolumeCandle vCandleFrom)
    {
        var betweenVolume = vCandle.BetweenVolume;
        if (betweenVolume < 0) betweenVolume = 0;

        var found = vCandleFrom.TryGetPriceInfo(vCandle.OpenPrice);
        var priceInfo = found ?? new PriceInfo();
        priceInfo.Price = vCandle.OpenPrice;
        priceInfo.BidVolume = vCandle.BidVolume;
        priceInfo.AskVolume = vCandle.AskVolume;
        priceInfo.BetweenVolume = betweenVolume;
        priceInfo.Time = 0;
        priceInfo.Ticks = vCandle.Ticks;
        // Only a newly created entry is added; a found entry was updated in place.
        if (found == null) vCandleFrom.AddPriceInfo(priceInfo);
    }

    public static void FillFromDxCandle(this IDxCandle dxCandle, VolumeCandle vCandle)
    {
        var open = ToDecimalOrDefault(dxCandle.Open);
        var bidVolume = ToDecimalOrDefault(dxCandle.BidVolume);
        var askVolume = ToDecimalOrDefault(dxCandle.AskVolume);
        var volume = ToDecimalOrDefault(dxCandle.Volume);
        var count = ToDecimalOrDefault(dxCandle.Count);
        // Example: volume 100, bid 40, ask 50 gives 10, while bid plus ask of 110 is clamped to 0.
        var betweenVolume = volume - (bidVolume + askVolume);
        if (betweenVolume < 0) betweenVolume = 0;

        var found = vCandle.TryGetPriceInfo(open);
        var priceInfo = found ?? new PriceInfo();
        priceInfo.Price = open;
        priceInfo.BidVolume = bidVolume;
        priceInfo.AskVolume = askVolume;
        priceInfo.BetweenVolume = betweenVolume;
        priceInfo.Time = 0;
        priceInfo.Ticks = (int)count;
        if (found == null) vCandle.AddPriceInfo(priceInfo);
    }

    public static decimal ToDecimalOrDefault(double value, decimal defaultValue = default)
    {
        // NaN marks a missing field; infinities or values beyond decimal range make the cast throw
        // OverflowException.
        if (!double.IsNaN(value)) return (decimal) value;

        return defaultValue;
    }

    public static VolumeCandle ToVolumeCandle(this IDxCandle f, VolumeCandle item)
    {
        // A passed candle is updated and returned; null creates a new one.
        var v = item ?? new VolumeCandle();

        var open = ToDecimalOrDefault(f.Open);
        var close = ToDecimalOrDefault(f.Close);
        var low = ToDecimalOrDefault(f.Low);
        var high = ToDecimalOrDefault(f.High);

        var bidVolume = ToDecimalOrDefault(f.BidVolume);
        var askVolume = ToDecimalOrDefault(f.AskVolume);

        var volume = ToDecimalOrDefault(f.Volume);
        var count = ToDecimalOrDefault(f.Count);

        var betweenVolume = volume - (bidVolume + askVolume);
        if (betweenVolume < 0) betweenVolume = 0;

        // A candle carrying only a close price gets open, high and low equal to close instead of
        // zero.
        if (double.IsNaN(f.Open) && double.IsNaN(f.High) && double.IsNaN(f.Low) && !double.IsNaN(f.Close))
        {
            open = close;
            high = close;
            low = close;
        }

        v.LowPrice = low;
        v.HighPrice = high;
        v.OpenInterest = ToDecimalOrDefault(f.OpenInterest);
        v.OpenPrice = open;
        v.ClosePrice = close;
        v.BidVolume = bidVolume;
        v.AskVolume = askVolume;
        v.BetweenVolume = betweenVolume;
        v.Ticks = (int)count;

        v.OpenTime = f.Time;
        v.CloseTime = v.OpenTime;

        // Zero in MaxDelta or MinDelta counts as unset, so ask 120 and bid 80 give delta 40, which
        // becomes both max and min when both were zero.
        var delta = v.AskVolume - v.BidVolume;
        if (delta > v.MaxDelta || v.MaxDelta == 0) v.MaxDelta = delta;
        if (delta < v.MinDelta || v.MinDelta == 0) v.MinDelta = delta;

        return v;
    }

    public static IEnumerable<WorkingTime> ToWorkingTimes(this WorkingHours input)
    {
        // Days are visited in DayOfWeek value order, Sunday to Saturday, and days without a
        // complete trading session yield nothing.
        foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
        {
            var dx = input.GetSessionsFor(day);
            if (dx?.CompleteTradingSession is null) continue;
            var time = new WorkingTime
            {
                StartDay = AdjustDayOfWeek(day, dx.CompleteTradingSession.Start.DayOffset),
                EndDay = AdjustDayOfWeek(day, dx.CompleteTradingSession.End.DayOffset),
                StartTime = dx.CompleteTradingSession.Start.Time,
                EndTime = dx.CompleteTradingSession.End.Time
            };

            yield return time;
        }
    }

    /// <summary>
    /// Shifts a weekday by one day, wrapping Saturday to Sunday and Sunday to Saturday; any other
    /// offset throws.
    /// </summary>
    internal static DayOfWeek AdjustDayOfWeek(DayOfWeek d, ScheduleDayOffset o) =>
        o switch
        {
            ScheduleDayOffset.NextDay => d switch
            {
                DayOfWeek.Saturday => DayOfWeek.Sunday,
                _ => (DayOfWeek)((int)d + 1),
            },
            ScheduleDayOffset.PrevDay => d switch
            {
                DayOfWeek.Sunday => DayOfWeek.Saturday,
                _ => (DayOfWeek)((int)d - 1),
            },
            ScheduleDayOffset.CurrentDay => d,
            _ => throw new ArgumentOutOfRangeException()
        };

    #endregion
}
