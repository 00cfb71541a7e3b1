/*
 * Extension methods for candles: they find where a candle of a given time frame opens or closes on
 * an exchange, scale and copy trades and volume candles, and build a trade candle creator from a
 * market data request. GetCandleOpenTime picks a branch by time-frame length. It hands days,
 * weeks, 31-day months and other lengths to the GetDayStartTime, GetWeekStartTime,
 * GetMonthStartTime and GetCustomStartTime helpers below, and uses the exchange's session or
 * working-time data where it exists. Where that data is missing, it falls back to RoundDown or
 * returns a plain date.
 */
using System;
using System.Linq;
using BRARIVIA.Core.Candles.Creators;
using BRARIVIA.Core.DataProvider;
using BRARIVIA.Core.DataProvider.Requests;
using BRARIVIA.Core.Models;
using Utils.Common;

namespace BRARIVIA.Core.Candles;

public static class CandleExtensions
{
    /// <summary>
    /// Zero returns the time unchanged. Frames up to one minute only use RoundDown, without any
    /// session data. Frames under a day are lined up to the session start, so slots begin at the
    /// session open and not at clock boundaries.
    /// </summary>
    public static DateTime GetCandleOpenTime(this Exchange exchange, DateTime time, TimeSpan timeFrame)
    {
        if (exchange == null)
        {
            throw new ArgumentNullException(nameof(exchange));
        }

        if (timeFrame == TimeSpan.Zero)
        {
            return time;
        }

        if (timeFrame <= TimeSpan.FromMinutes(1))
        {
            return time.RoundDown(timeFrame);
        }

        if (timeFrame < TimeSpan.FromDays(1))
        {
            var sessionWorkingTime = exchange.GetSessionWorkingTime(time, true);

            if (sessionWorkingTime == null)
            {
                return time.RoundDown(timeFrame);
            }

            // Walks slots of timeFrame length from the session start. For example, with a session
            // from 10:00 to 18:45, a one-hour frame and time 12:30, the slots are 10:00, 11:00 and
            // 12:00, so 12:00 is returned. The last slot starts before the session end but may run
            // past it.
            for (var start = sessionWorkingTime.Item1; start < sessionWorkingTime.Item2;)
            {
                var end = start + timeFrame;

                if (time >= start && time < end)
                {
                    return start;
                }

                start = end;
            }

            // Reached when the time falls before the session start or after the last slot, so no
            // slot contains it.
            return time.RoundDown(timeFrame);
        }

        if (timeFrame == TimeSpan.FromDays(1))
        {
            return exchange.GetDayStartTime(time);
        }

        if (timeFrame == TimeSpan.FromDays(7))
        {
            return exchange.GetWeekStartTime(time);
        }

        // Any frame of exactly 31 days is treated as a calendar month. Frames of other lengths,
        // such as two days, go to GetCustomStartTime.
        if (timeFrame == TimeSpan.FromDays(31))
        {
            return exchange.GetMonthStartTime(time);
        }

        return exchange.GetCustomStartTime(time, timeFrame);
    }

    public static DateTime GetDayStartTime(this Exchange exchange, DateTime time)
    {
        var sessionWorkingTime = exchange.GetSessionWorkingTime(time, true);

        // Without session data the start is RoundDown of the time by one day.
        return sessionWorkingTime != null ? sessionWorkingTime.Item1 : time.RoundDown(TimeSpan.FromDays(1));
    }

    public static DateTime GetWeekStartTime(this Exchange exchange, DateTime time)
    {
        // The week start comes from the working-time entry whose StartDay matches the exchange's
        // FirstDayOfWeek. If there is no such entry, the time comes back unchanged.
        var startDayTime = exchange.WorkingTimes.FirstOrDefault(x => x.StartDay == exchange.FirstDayOfWeek);

        if (startDayTime == null)
        {
            return time;
        }

        // When ConvertTradeTimeToLocal is false, the calculation runs on exchange-local time and
        // the result is converted back with ToUtcTime, so the week boundary follows the exchange's
        // own clock.
        var localTime = !exchange.ConvertTradeTimeToLocal;

        var start = (localTime ? exchange.ToLocalTime(time) : time)
            .GetStartOfWeek(startDayTime.StartDay)
            .Add(startDayTime.StartTime)
            .ToUnspecifiedKind();

        if (localTime)
        {
            start = exchange.ToUtcTime(start);
        }

        return start;
    }

    public static DateTime GetMonthStartTime(this Exchange exchange, DateTime time)
    {
        var localTimeExchange = !exchange.ConvertTradeTimeToLocal;

        var localTradeTime = localTimeExchange
            ? exchange.ToLocalTime(time)
            : time;

        // Builds the first calendar day of the month in the trade's time (exchange-local when
        // converted above). The opening hour comes from the working-time entry for that weekday.
        var result = new DateTime(localTradeTime.Year, localTradeTime.Month, 1);

        var startDayTime = exchange.WorkingTimes.FirstOrDefault(x => x.StartDay == result.DayOfWeek);

        // If no working-time entry covers the weekday of the first of the month, the bare
        // first-of-month date is returned as built.
        if (startDayTime == null)
        {
            return result;
        }

        result = result.Add(startDayTime.StartTime);

        if (localTimeExchange)
        {
            result = exchange.ToUtcTime(result);
        }

        return result;
    }

    public static DateTime GetCustomStartTime(this Exchange exchange, DateTime time, TimeSpan timeFrame)
    {
        // The session looked up is the one for the rounded time. When that session exists, its
        // start is returned rather than the rounded value.
        time = time.RoundDown(timeFrame);

        var sessionWorkingTime = exchange.GetSessionWorkingTime(time, true);

        return sessionWorkingTime == null ? time : sessionWorkingTime.Item1;
    }

    public static DateTime GetCandleCloseTime(this Exchange exchange, Candle candle)
    {
        if (exchange == null)
        {
            throw new ArgumentNullException(nameof(exchange));
        }

        if (candle == null)
        {
            throw new ArgumentNullException(nameof(candle));
        }

        // The close time becomes the end of the working period that contains the candle's
        // CloseTime. If the exchange has no such period, CloseTime is kept.
        var info = exchange.GetWorkingDateTime(candle.CloseTime, true);

        return info == null
            ? candle.CloseTime
            : info.Item2;
    }

    public static DateTime GetCandleCloseTime(this Contract contract, Candle candle)
    {
        if (contract == null)
        {
            throw new ArgumentNullException(nameof(contract));
        }

        return contract.Instrument.Exchange.GetCandleCloseTime(candle);
    }

    public static bool NeedScale(this ScaleSettings scaleSettings)
    {
        // Null settings or a Step of 1 mean no scaling.
        return scaleSettings != null && scaleSettings.Step != 1;
    }

    /// <summary>
    /// Builds a new Trade that copies every shown field and replaces only Price with the price
    /// scaled by the settings and tick size.
    /// </summary>
    public static Trade Scale(this ScaleSettings scaleSettings, Trade trade, decimal tickSize)
    {
        return new Trade
        {
            Contract = trade.Contract,
            Id = trade.Id,
            Time = trade.Time,
            Direction = trade.Direction,
            Price = scaleSettings.Scale(trade.Price, tickSize),
            Volume = trade.Volume,
            OpenInterest = trade.OpenInterest,
            Ecn = trade.Ecn
        };
    }

    public static VolumeCandle Clone(this VolumeCandle candle)
    {
        var volumeCandle = new VolumeCandle
        {
            Contract = candle.Contract,
            OpenTime = candle.OpenTime,
            CloseTime = candle.CloseTime,
            OpenPrice = candle.OpenPrice,
            HighPrice = candle.HighPrice,
            LowPrice = candle.LowPrice,
            ClosePrice = candle.ClosePrice,
            AskVolume = candle.AskVolume,
            BidVolume = candle.BidVolume,
            BetweenVolume = candle.BetweenVolume,
            Ticks = candle.Ticks,
            OpenInterest = candle.OpenInterest,
            MaxDelta = candle.MaxDelta,
            MinDelta = candle.MinDelta,
            MinOpenInterest = candle.MinOpenInterest,
            MaxOpenInterest = candle.MaxOpenInterest,
            MaxAskLevel = candle.MaxAskLevel,
            MaxBidLevel = candle.MaxBidLevel,
            MaxNegativeDeltaLevel = candle.MaxNegativeDeltaLevel,
            MaxPositiveDeltaLevel = candle.MaxPositiveDeltaLevel,
            MaxTickLevel = candle.MaxTickLevel,
            MaxTimeLevel = candle.MaxTimeLevel,
            MaxVolumeLevel = candle.MaxVolumeLevel
        };

        // Each PriceInfo is cloned before it is added, so the copy and the source candle hold
        // separate PriceInfo objects.
        foreach (var info in candle.PriceInfos)
        {
            volumeCandle.AddPriceInfo(info.Clone());
        }

        return volumeCandle;
    }

    public static PriceInfo Clone(this PriceInfo info)
    {
        if (info == null)
        {
            throw new ArgumentNullException(nameof(info));
        }

        return new PriceInfo
        {
            Price = info.Price,
            AskVolume = info.AskVolume,
            BidVolume = info.BidVolume,
            BetweenVolume = info.BetweenVolume,
            Ticks = info.Ticks,
            TimeMs = info.TimeMs
        };
    }

    public static ICandleCreator<Trade> CreateCandleCreator(this CandlesMarketDataRequest request)
    {
        // TimeFrame reads Period as minutes. Volume, Delta and CalbeVan take request.Volume, while
        // most other types take Period. CumulativeTrades and any unlisted type throw
        // ArgumentOutOfRangeException.
        TradesCandleCreator candleCreator = request.CandleType switch
        {
            CandleTypes.TimeFrame => new TimeFrameCandleCreator(request.Contract, TimeSpan.FromMinutes(request.Period)),
            CandleTypes.Tick => new TickCandleCreator(request.Contract, request.Period),
            CandleTypes.RangeX => new RangeXCandleCreator(request.Contract, request.Period),
            CandleTypes.RangeZ => new RangeZCandleCreator(request.Contract, request.Period),
            CandleTypes.Range => new RangeCandleCreator(request.Contract, request.Period),
            CandleTypes.Volume => new VolumeCandleCreator(request.Contract, request.Volume),
            CandleTypes.Delta => new DeltaCandleCreator(request.Contract, request.Volume),
            CandleTypes.ReversalX => new ReversalXCandleCreator(request.Contract, request.Period, request.ProveValue),
            CandleTypes.Seconds => new SecondsCandleCreator(request.Contract, request.Period),
            CandleTypes.CalbeVan => new CalbeVanCandleCreator(request.Contract, request.Volume),
            CandleTypes.RangeXV => new RangeXVCandleCreator(request.Contract, request.Period),
            CandleTypes.RangeUS =>
                new RangeUsCandleCreator(request.Contract, request.Period, request.TickTrend, request.TickReversal),
            CandleTypes.BTK => new BtkCandleCreator(request.Contract, request.Period),
            CandleTypes.Renko => new RenkoCandleCreator(request.Contract, request.Period),
            CandleTypes.CumulativeTrades => throw new ArgumentOutOfRangeException(),
            _ => throw new ArgumentOutOfRangeException()
        };

        // Every creator built here gets working-time checking switched on and the request's scale
        // settings, whatever its candle type.
        candleCreator.CheckWorkingTime = true;
        candleCreator.ScaleSettings = request.ScaleSettings;

        return candleCreator;
    }
}
