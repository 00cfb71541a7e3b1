/*
 * Turns one day's session string into typed time spans and two summary spans. The constructor
 * walks the string with a single index: it reads an optional session letter, then start and end
 * times through TimeWithDayOffset, which moves the same index forward. AggregatedRegularSession
 * runs from the first regular start to the last regular end. CompleteTradingSession runs from the
 * start of the first session that is not NoTrading to the end of the last such session. Each is
 * null when no matching session exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRARIVIA.DxFeed.Schedule
{
	public enum DaySessionType
	{
		Regular,
		Aftermarket,
		PreMarket,
		NoTrading
	}

	public class DaySessions
	{
		private readonly string rawValue;

		public DaySessions(string rawValue)
		{
			if ( string.IsNullOrEmpty(rawValue) )
				throw new ArgumentNullException(nameof(rawValue));

			this.rawValue = rawValue;
			// Field initializers run before the constructor body, so _sessions already exists
			// here, and this read-only view reflects every later Add.
			Sessions = _sessions.AsReadOnly();

			// Example: "p04000930r09301600" gives PreMarket 04:00-09:30 and Regular 09:30-16:00,
			// and leaves i at 18.
			for ( var i = 0; i < rawValue.Length; )
			{
				var item = new WorkingHoursSpan();

				var sessionType = ParseSessionType(rawValue, ref i);
				item.Start = new TimeWithDayOffset(rawValue, ref i);
				item.End = new TimeWithDayOffset(rawValue, ref i);

				_sessions.Add((sessionType, item));
			}

			AggregatedRegularSession = !_sessions.Any(s => s.Type == DaySessionType.Regular)
										   ? null
										   : new WorkingHoursSpan
										   {
											   Start = _sessions.First(s => s.Type == DaySessionType.Regular).Span.Start,
											   End = _sessions.Last(s => s.Type == DaySessionType.Regular).Span.End
										   };

			CompleteTradingSession = !_sessions.Any(s => s.Type != DaySessionType.NoTrading)
										 ? null
										 : new WorkingHoursSpan
										 {
											 Start = _sessions.First(s => s.Type != DaySessionType.NoTrading).Span.Start,
											 End = _sessions.Last(s => s.Type != DaySessionType.NoTrading).Span.End
										 };
		}

		public string RawValue => rawValue;

		private readonly List<(DaySessionType Type, WorkingHoursSpan Span)> _sessions = new List<(DaySessionType Type, WorkingHoursSpan Span)>();

		public IReadOnlyList<(DaySessionType Type, WorkingHoursSpan Span)> Sessions { get; }

		public WorkingHoursSpan AggregatedRegularSession { get; }

		public WorkingHoursSpan CompleteTradingSession { get; }

		private DaySessionType ParseSessionType(string s, ref int pos)
		{
			// If there is no leading letter, the session counts as Regular and pos does not move;
			// an unknown letter throws.
			if ( !char.IsLetter(s[pos]) )
				return DaySessionType.Regular;

			var sessionType = s[pos++] switch
			{
				ScheduleParser.SessionPreMarket => DaySessionType.PreMarket,
				ScheduleParser.SessionRegular => DaySessionType.Regular,
				ScheduleParser.SessionAftermarket => DaySessionType.Aftermarket,
				ScheduleParser.SessionNoTrading => DaySessionType.NoTrading,
				var unknownSessionType => throw new ArgumentOutOfRangeException($"Trading session char '{s[pos - 1]}' not supported"),
			};

			return sessionType;
		}
	}
}
