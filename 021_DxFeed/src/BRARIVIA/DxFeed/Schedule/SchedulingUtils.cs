/*
 * Holds the parsed working hours of one schedule, keyed by day number, and picks the sessions for
 * a given weekday.
 */
using System;
using System.Linq;
using com.dxfeed.api;
using com.dxfeed.api.data;
using com.dxfeed.api.events.trade;
using Utils.Common;
using Utils.Common.Logging;
using Utils.Common.Network;

namespace BRARIVIA.DxFeed.Schedule
{
	public class WorkingHours
	{
		public WorkingHours(string workingHours) => Value = workingHours;

		public string Value { get; set; }

		public string Name { get; set; }

		public string TimezoneName { get; set; }

		public string TradingDays { get; set; }

		public TimeWithDayOffset DayEnd { get; set; }

		public TimeWithDayOffset ResetTime { get; set; }

		public System.Collections.Generic.Dictionary<int, DaySessions> Schedule { get; } = new();

		public override string ToString() => Value != null ? AppSettings.OffsetSubString + Value : base.ToString();

		public DaySessions GetSessionsFor(DayOfWeek dow)
		{
			// DayOfWeek numbers Sunday as 0; it becomes 7 here, so days run from 1 for Monday to 7
			// for Sunday when checked against TradingDays and Schedule.
			var day = (int)dow;

			if ( day == 0 )
				day = 7;

			if ( !string.IsNullOrWhiteSpace(TradingDays) && !TradingDays.Contains(day.ToString()) )
				return null;

			if ( Schedule.TryGetValue(day, out var daySessions) )
				return daySessions;

			// A day without its own entry falls back to the entry keyed 0.
			return Schedule[0];
		}
	}

	public class WorkingHoursSpan
	{
		public TimeWithDayOffset Start { get; set; }

		public TimeWithDayOffset End { get; set; }
	}
}
