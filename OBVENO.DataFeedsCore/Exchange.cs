using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace OBVENO.DataFeedsCore
{
    /// <summary>
    /// An exchange as the platform shows it: its names, time zone and trading sessions, and the
    /// session a time falls in.
    /// </summary>
    public class Exchange
    {
        private static readonly Calendar Calendar = new GregorianCalendar(GregorianCalendarTypes.Localized);

        /// <summary>A security names its exchange by the exchange's code.</summary>
        public static implicit operator string(Exchange exchange) => exchange?.Code;

        public long Id { get; set; }

        public string Code { get; set; }

        public string ExchangeCode { get; set; }

        public string Name { get; set; }

        public string Country { get; set; }

        /// <summary>The exchange's place in the lists the platform shows.</summary>
        public int Rank { get; set; }

        public TimeZoneInfo TimeZoneInfo { get; set; }

        /// <summary>Trade times come in local time; otherwise they come in UTC and are turned into the exchange's time.</summary>
        public bool ConvertTradeTimeToLocal { get; set; }

        public DayOfWeek FirstDayOfWeek { get; set; }

        /// <summary>The platform's own exchange, which the user cannot remove.</summary>
        public bool IsSystemExchange { get; set; }

        public List<WorkingTime> WorkingTimes { get; set; } = new List<WorkingTime>();

        /// <summary>
        /// The session the time falls in, the first that matches where sessions overlap; null out of
        /// trading hours.
        /// </summary>
        public WorkingTime GetWorkingTime(DateTime time, bool convertTimeIfNeed = true)
        {
            time = Unspecified(time);
            var currentTime = !ConvertTradeTimeToLocal && convertTimeIfNeed ? ToLocalTime(time) : time;

            return WorkingTimes.FirstOrDefault(w => w.IsWorkingTime(currentTime));
        }

        /// <summary>
        /// Start and end of the session the time falls in, in the frame of the time given; null out
        /// of trading hours.
        /// </summary>
        public Tuple<DateTime, DateTime> GetWorkingDateTime(DateTime time, bool convertTimeIfNeed = true)
        {
            time = Unspecified(time);
            var workingTime = GetWorkingTime(time, convertTimeIfNeed);
            if (workingTime == null)
                return null;

            var isUtcTime = !ConvertTradeTimeToLocal && convertTimeIfNeed;
            var currentTime = isUtcTime ? ToLocalTime(time) : time;

            var startOffset = TimeSpan.FromDays((int)workingTime.StartDay - (int)currentTime.DayOfWeek).Add(workingTime.StartTime);
            var endOffset = TimeSpan.FromDays((int)workingTime.EndDay - (int)currentTime.DayOfWeek).Add(workingTime.EndTime);

            var start = currentTime.Date.Ticks + startOffset.Ticks <= DateTime.MinValue.Ticks ? DateTime.MinValue : currentTime.Date.Add(startOffset);
            var end = currentTime.Date.Ticks + endOffset.Ticks >= DateTime.MaxValue.Ticks ? DateTime.MaxValue : currentTime.Date.Add(endOffset);

            if (isUtcTime && start != DateTime.MinValue)
                start = ToUtcTime(start);

            if (isUtcTime && end != DateTime.MaxValue)
                end = ToUtcTime(end);

            return Tuple.Create(start, end);
        }

        /// <summary>The later time is in another session than the earlier, or a week later in the same one.</summary>
        public bool IsNewSession(DateTime prevTime, DateTime newTime)
        {
            var currentSession = GetWorkingTime(newTime);
            if (currentSession == null)
                return false;

            var prevSession = GetWorkingTime(prevTime);
            if (prevSession == null || currentSession != prevSession)
                return true;

            return prevTime.DayOfWeek == newTime.DayOfWeek && prevTime.Date != newTime.Date;
        }

        /// <summary>The sessions of the times start in different weeks (calendar weeks out of trading hours).</summary>
        public bool IsNewWeek(DateTime prevTime, DateTime newTime)
        {
            var currentSession = GetWorkingDateTime(newTime);
            var prevSession = GetWorkingDateTime(prevTime);

            if (currentSession == null || prevSession == null)
                return GetWeek(prevTime) != GetWeek(newTime);

            return GetWeek(prevSession.Item1) != GetWeek(currentSession.Item1);
        }

        /// <summary>
        /// The sessions of the times end in different months; on FORTS, CME and RTS the calendar
        /// months of the times count.
        /// </summary>
        public bool IsNewMonth(DateTime prevTime, DateTime newTime)
        {
            if (Code == "FORTS" || Code == "CME" || Code == "RTS")
                return prevTime.Month != newTime.Month;

            var currentSession = GetWorkingDateTime(newTime);
            var prevSession = GetWorkingDateTime(prevTime);

            if (currentSession == null || prevSession == null)
                return false;

            return prevSession.Item2.Month != currentSession.Item2.Month;
        }

        public DateTime ToLocalTime(DateTime time)
        {
            return TimeZoneInfo.ConvertTimeFromUtc(Unspecified(time), TimeZoneInfo ?? TimeZoneInfo.Utc);
        }

        public DateTime ToUtcTime(DateTime time)
        {
            return TimeZoneInfo.ConvertTimeToUtc(Unspecified(time), TimeZoneInfo ?? TimeZoneInfo.Utc);
        }

        public Exchange Clone()
        {
            return new Exchange
            {
                Id = Id,
                Code = Code,
                ExchangeCode = ExchangeCode,
                Name = Name,
                Country = Country,
                TimeZoneInfo = TimeZoneInfo,
                ConvertTradeTimeToLocal = ConvertTradeTimeToLocal,
                FirstDayOfWeek = FirstDayOfWeek,
                IsSystemExchange = IsSystemExchange,
                WorkingTimes = WorkingTimes.Select(w => w.Clone()).ToList(),
            };
        }

        public override string ToString() => Code;

        private int GetWeek(DateTime time) => Calendar.GetWeekOfYear(time, CalendarWeekRule.FirstFullWeek, FirstDayOfWeek);

        /// <summary>Time zone conversions take the time as it is, whatever its kind.</summary>
        private static DateTime Unspecified(DateTime time) => DateTime.SpecifyKind(time, DateTimeKind.Unspecified);
    }

    /// <summary>
    /// One trading session of an exchange, from a day and time of the week to another, both
    /// included.
    /// </summary>
    public class WorkingTime
    {
        /// <summary>Code of the exchange the session belongs to (the local store keeps all sessions in one table).</summary>
        public string Exchange { get; set; }

        public DayOfWeek StartDay { get; set; }

        public TimeSpan StartTime { get; set; }

        public DayOfWeek EndDay { get; set; }

        public TimeSpan EndTime { get; set; }

        public bool IsWorkingTime(DateTime time)
        {
            return (time.DayOfWeek == StartDay && time.TimeOfDay >= StartTime || time.DayOfWeek > StartDay)
                && (time.DayOfWeek == EndDay && time.TimeOfDay <= EndTime || time.DayOfWeek < EndDay);
        }

        public WorkingTime Clone()
        {
            return (WorkingTime)MemberwiseClone();
        }

        public override string ToString() => $"{StartDay} {StartTime} - {EndDay} {EndTime}";
    }
}
