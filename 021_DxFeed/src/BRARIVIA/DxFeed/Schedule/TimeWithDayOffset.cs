/*
 * Parses a time written as four hhmm digits with an optional leading '-' for the previous day or
 * '+' for the next day, and moves a shared position past the characters it read.
 */
using System;
using System.Globalization;

namespace BRARIVIA.DxFeed.Schedule
{
	public enum ScheduleDayOffset
	{
		PrevDay = -1,
		CurrentDay = 0,
		NextDay = 1
	}

	public struct TimeWithDayOffset
	{
		/// <summary>
		/// this() zero-initializes the struct so that the instance method ParseTime can be called.
		/// </summary>
		public TimeWithDayOffset(string s, ref int position): this() => ParseTime(s, ref position);

		public TimeWithDayOffset(string s): this()
		{
			var position = 0;
			ParseTime(s, ref position);
		}

		public ScheduleDayOffset DayOffset { readonly get; set; }

		public TimeSpan Time { readonly get; set; }

		private void ParseTime(string s, ref int position)
		{
			DayOffset = ScheduleDayOffset.CurrentDay;

			if ( s[position] == '-' )
			{
				DayOffset = ScheduleDayOffset.PrevDay;

				position++;
			}

			if ( s[position] == '+' )
			{
				DayOffset = ScheduleDayOffset.NextDay;

				position++;
			}

			// For example, "+0130" read from position 0 gives NextDay, 01:30, and position 5.
			var sub = s.Substring(position, 4);
			Time = TimeSpan.ParseExact(sub, "hhmm", CultureInfo.CurrentCulture);
			position += 4;
		}
	}
}
