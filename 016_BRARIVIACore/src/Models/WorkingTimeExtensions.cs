/*
 * Turns a reference trade time and a price interval into a begin/end pair of exchange times, and
 * finds the latest time at which an exchange was trading. GetWorkingPeriod hands each interval to
 * a day, week or month helper, passing back=0 for the current period and back=1 for the last one.
 * The helpers rely on the Exchange session and week lookups, and the day and month helpers fall
 * back to calendar bounds when no session is found.
 */
using System;
using System.Linq;
using OBVENO.DataFeedsCore;
using BRARIVIA.Core.Candles;
using BRARIVIA.Core.Models;
using Utils.Common;
using Utils.Common.Logging;

namespace BRARIVIA.Core.Models
{
    public static class WorkingTimeExtensions
    {
        /// <summary>
        /// Contract means no limit and yields the full DateTime range; any unlisted interval value
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public static (DateTime begin, DateTime end)
            GetWorkingPeriod(this Exchange exchange, DateTime lastTradeTime, AllPriceIntervals interval)
        {
            switch (interval)
            {
                case AllPriceIntervals.Contract:
                    return (DateTime.MinValue, DateTime.MaxValue);
                case AllPriceIntervals.LastMonth:
                    return GetWorkingMonthPeriod(exchange, lastTradeTime, 1);
                case AllPriceIntervals.CurrentMonth:
                    return GetWorkingMonthPeriod(exchange, lastTradeTime, 0);
                case AllPriceIntervals.LastWeek:
                    return GetWorkingWeekPeriod(exchange, lastTradeTime, 1);
                case AllPriceIntervals.CurrentWeek:
                    return GetWorkingWeekPeriod(exchange, lastTradeTime, 0);
                case AllPriceIntervals.LastDay:
                    return GetWorkingDayPeriod(exchange, lastTradeTime, 1);
                case AllPriceIntervals.CurrentDay:
                    return GetWorkingDayPeriod(exchange, lastTradeTime, 0);
                default: throw new ArgumentOutOfRangeException(nameof(interval), interval, null);
            }
        }

        /// <summary>
        /// The time is converted to exchange-local time first and returned unchanged if the
        /// exchange is working then. Otherwise the method steps back an hour at a time and returns
        /// the end of the first working-time row it finds. If no row turns up within a week, it
        /// returns the local time minus 168 hours.
        /// </summary>
        public static DateTime GetLastTradingTime(this Exchange exchange, DateTime? utcTimeFrom = null)
        {
            var result = exchange.ToLocalTime(utcTimeFrom ?? DateTime.UtcNow);

            if (exchange.IsWorkingTime(result, false)) return result;

            // Steps go back one hour each, so 168 steps cover one week.
            for (var i = 1; i <= 168; i++)
            {
                result = result.AddHours(-1);

                var workTime = exchange.GetWorkingTime(result, false);

                if (workTime != null)
                {
                    var time = workTime.EndTime.Add(TimeSpan.FromTicks(-1));// EndTime - 1 period
                    // An EndTime of 00:00 gives a negative value after subtracting one tick, so a
                    // day is added and the result becomes 23:59:59.
                    if (time < TimeSpan.Zero) time = time.Add(TimeSpan.FromDays(1));

                    // The date is the day reached by stepping back, and fractional seconds are
                    // dropped, so an EndTime of 18:00 yields 17:59:59.
                    return new DateTime(result.Year, result.Month, result.Day, time.Hours, time.Minutes, time.Seconds);
                }
            }

            return result;
        }
        private static (DateTime start, DateTime end) GetWorkingDayPeriod(this Exchange exchange, DateTime time, int back)
        {
            // The search window reaches back 7*back+1 days, which is 1 day for the current day and
            // 8 for the last. Only sessions that began before the reference time are kept, and
            // back of them are skipped, so back=1 takes the second match.
            var sessionTimes = exchange
                .GetSessionWorkingTimes(time, time.AddDays(-(7 * back + 1)))
                .Where(w => w.begin < time).Skip(back);
 
            var period = sessionTimes.FirstOrDefault();

            // A default tuple means no session matched, so a warning is logged and the plain
            // calendar day is returned.
            if (period.begin != default || period.end != default) return period;

            LoggerHelper.LogWarn(exchange,"WorkingTime Fail {0}",back);
            return (time.Date, time.ToEndDayTime());
        }

        private static (DateTime start, DateTime end) GetWorkingWeekPeriod(this Exchange exchange, DateTime time, int back)
        {
            var newTime = time.AddDays(-back * 7);
            var startPeriod = exchange.GetWeekStartTime(newTime);
            // The week lasts seven days from its start, ending one second early; a Monday 00:00
            // start ends on Sunday at 23:59:59.
            var endPeriod = startPeriod.AddDays(7).AddSeconds(-1);

            return (startPeriod, endPeriod);
        }
        private static (DateTime start, DateTime end) GetWorkingMonthPeriod(this Exchange exchange, DateTime date, int back)
        {
            var time = date.Date;
            time = time.AddMonths(-back);

            // AddDays(1-Day) moves to the first of the month, for example from the 15th by -14
            // days. From 15 March with back=1 the month is 1 February 00:00 to the last February
            // day at 23:59:59.
            var sessionStart = time.AddDays(1 - time.Day);
            time = sessionStart.AddMonths(1);

            var sessionEnd = time.AddSeconds(-1);

            var startWorktime = exchange.GetSessionWorkingTime(sessionStart, true);
            var endWorktime = exchange.GetSessionWorkingTime(sessionEnd, true);

            var start = startWorktime == null ? sessionStart : startWorktime.Item1;
            DateTime end;

            if (endWorktime == null) end = sessionEnd;
            else
            {
                // If the session holding the month's last second ends on a later date, the end
                // becomes one hour before that session starts, so the next month is left out.
                if (endWorktime.Item2.Date > sessionEnd.Date)
                {
                    end = endWorktime.Item1.AddHours(-1);
                }
                else end = endWorktime.Item2;
            }

            return (start, end);
        }
    }
}
