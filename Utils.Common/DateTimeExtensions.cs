namespace Utils.Common
{
	using System;
	using System.Globalization;

	public static class DateTimeExtensions
	{
		private static readonly TimeZoneInfo MoscowTimeZone = TimeZoneInfo.FindSystemTimeZoneById("Europe/Moscow");

		/// <summary>
		/// Seconds since 1970-01-01 UTC.
		/// </summary>
		public static int ToUnixTimestamp(this DateTime time) => (int)(time - DateTime.UnixEpoch).TotalSeconds;

		/// <summary>
		/// Milliseconds since 1970-01-01 UTC.
		/// </summary>
		public static long ToUnixTimestampMs(this DateTime time) => (long)(time - DateTime.UnixEpoch).TotalMilliseconds;

		public static DateTime FromUnixTimestamp(this long seconds) => DateTime.UnixEpoch.AddSeconds(seconds);

		public static DateTime FromUnixTimestampMs(this long milliseconds) => DateTime.UnixEpoch.AddMilliseconds(milliseconds);

		public static DateTime RoundDown(this DateTime time, TimeSpan period) => new DateTime(time.Ticks - time.Ticks % period.Ticks, time.Kind);

		public static decimal RoundDown(this decimal value, decimal step) => step == 0 ? value : Math.Floor(value / step) * step;

		public static DateTime RoundToTicks(this DateTime time, long ticks) => new DateTime(time.Ticks - time.Ticks % ticks, time.Kind);

		public static DateTime GetStartOfWeek(this DateTime time, DayOfWeek firstDay) => time.Date.AddDays(-(((int)time.DayOfWeek - (int)firstDay + 7) % 7));

		/// <summary>
		/// True when both times fall in the same millisecond.
		/// </summary>
		public static bool CompareByMilliseconds(this DateTime time, DateTime other) => time.Ticks / TimeSpan.TicksPerMillisecond == other.Ticks / TimeSpan.TicksPerMillisecond;

		/// <summary>
		/// True when both times fall in the same second.
		/// </summary>
		public static bool CompareBySeconds(this DateTime time, DateTime other) => time.Ticks / TimeSpan.TicksPerSecond == other.Ticks / TimeSpan.TicksPerSecond;

		/// <summary>
		/// The given weekday's n-th occurrence (1 for the first) in the time's month, e.g. the third Thursday.
		/// </summary>
		public static DateTime GetDayInMonth(this DateTime time, DayOfWeek dayOfWeek, int number)
		{
			var first = new DateTime(time.Year, time.Month, 1, 0, 0, 0, time.Kind);
			return first.AddDays(((int)dayOfWeek - (int)first.DayOfWeek + 7) % 7 + (number - 1) * 7);
		}

		public static int GetWeekOfYear(this DateTime time) => CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(time, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);

		/// <summary>
		/// The last tick of the time's day.
		/// </summary>
		public static DateTime ToEndDayTime(this DateTime time) => time.Date.AddDays(1).AddTicks(-1);

		public static DateTime ToUnspecifiedKind(this DateTime time) => DateTime.SpecifyKind(time, DateTimeKind.Unspecified);

		public static DateTime ToMoscowTimeFromUtc(this DateTime time) => TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(time, DateTimeKind.Utc), MoscowTimeZone);
	}
}
