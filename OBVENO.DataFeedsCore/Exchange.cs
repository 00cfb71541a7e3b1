using System;
using System.Collections.Generic;

namespace OBVENO.DataFeedsCore
{
    /// <summary>
    /// An exchange as the platform shows it: its names, time zone and trading sessions.
    /// </summary>
    public class Exchange
    {
        public long Id { get; set; }

        public string Code { get; set; }

        public string ExchangeCode { get; set; }

        public string Name { get; set; }

        public string Country { get; set; }

        public TimeZoneInfo TimeZoneInfo { get; set; }

        /// <summary>Trade times come in the exchange's time zone and are turned into local time.</summary>
        public bool ConvertTradeTimeToLocal { get; set; }

        public DayOfWeek FirstDayOfWeek { get; set; }

        public List<WorkingTime> WorkingTimes { get; set; } = new List<WorkingTime>();

        public override string ToString() => Code;
    }

    /// <summary>
    /// One trading session of an exchange, from a day and time of the week to another.
    /// </summary>
    public class WorkingTime
    {
        public DayOfWeek StartDay { get; set; }

        public TimeSpan StartTime { get; set; }

        public DayOfWeek EndDay { get; set; }

        public TimeSpan EndTime { get; set; }

        public override string ToString() => $"{StartDay} {StartTime} - {EndDay} {EndTime}";
    }
}
