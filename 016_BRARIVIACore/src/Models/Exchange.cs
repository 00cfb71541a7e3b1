/*
 * An exchange row mapped to the "Exchange" table through LinqToDB. It owns a time zone and a list
 * of WorkingTime sessions linked by SessionId. Session, week and month checks find the WorkingTime
 * containing a timestamp and derive that session's start and end. Each timestamp is first reset to
 * Unspecified kind. Unless ConvertTradeTimeToLocal is set, it is then treated as UTC and shifted
 * into exchange local time. The TimeZone id and TimeZoneInfo stay in step whichever is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using LinqToDB.Mapping;
using Utils.Common;
using Utils.Common.Database;

namespace BRARIVIA.Core.Models
{
    [Table("Exchange")]
    public class Exchange : IEntity,IKnowSession
    {
        /// <summary>
        /// Starts with an empty list so GetWorkingTime can iterate before any association is
        /// loaded.
        /// </summary>
        public Exchange() => WorkingTimes = new List<WorkingTime>();

        private long       _id;

        /// <summary>
        /// The property is long but is mapped to a 32-bit database column.
        /// </summary>
        [Column(DataType = LinqToDB.DataType.Int32), PrimaryKey]
        public long Id { get => _id; set => _id = value; }

        private string _code;

        [Column]
        public string Code { get => _code; set => _code = value; }

        private string _exchangeCode;

        [Column("Exchange")]
        public string ExchangeCode { get => _exchangeCode; set => _exchangeCode = value; }
        
        private string _name;

        [Column]
        public string Name { get => _name; set => _name = value; }

        private string _country;

        [Column]
        public string Country { get => _country; set => _country = value; }

        private string _timeZone;

        [Column, Browsable(false)]
        public string TimeZone
        {
            get => _timeZone;
            // Equal ids skip the lookup. A new id is resolved at once through
            // FindSystemTimeZoneById, which throws for an id unknown to the host.
            set
            {
                if (_timeZone == value)
                    return;

                _timeZone = value;
                _timeZoneInfo = value == null ? null : TimeZoneInfo.FindSystemTimeZoneById(TimeZone);
            }
        }

        private TimeZoneInfo _timeZoneInfo;

        public TimeZoneInfo TimeZoneInfo
        {
            get => _timeZoneInfo;
            // Writes both backing fields directly, keeping the TimeZone column equal to the zone's
            // Id without another lookup.
            set
            {
                if (Equals(_timeZoneInfo, value))
                    return;

                _timeZoneInfo = value;
                _timeZone = value?.Id;
            }
        }

        private List<WorkingTime> _workingTimes;

        [Association(ThisKey = "Id", OtherKey = "SessionId")]
        public List<WorkingTime> WorkingTimes { get => _workingTimes; set => _workingTimes = value; }

        private bool _convertTradeTimeToLocal;

        /// <summary>
        /// When true, incoming times are taken as already local to the exchange and never
        /// converted.
        /// </summary>
        [Column("ConvertTimeToLocal")]
        public bool ConvertTradeTimeToLocal { get => _convertTradeTimeToLocal; set => _convertTradeTimeToLocal = value; }

        private long? _defaultInstrumentGroupId;

        [Column]
        public long? DefaultInstrumentGroupId { get => _defaultInstrumentGroupId; set => _defaultInstrumentGroupId = value; }
        
        private bool _isDeleted;

        [Column]
        public bool IsDeleted { get => _isDeleted; set => _isDeleted = value; }
        
        private bool _allowUpdateInstrument;

        [Column]
        public bool AllowUpdateInstrument { get => _allowUpdateInstrument; set => _allowUpdateInstrument = value; }
        
        private bool _allowUpdateContract;

        [Column]
        public bool AllowUpdateContract { get => _allowUpdateContract; set => _allowUpdateContract = value; }
        
        private DayOfWeek _firstDayOfWeek;

        [Column]
        public DayOfWeek FirstDayOfWeek { get => _firstDayOfWeek; set => _firstDayOfWeek = value; }

		/// <summary>
		/// Shared by all instances and used only for week-number calculations.
		/// </summary>
		private static readonly Calendar _calendar = new GregorianCalendar(GregorianCalendarTypes.Localized);

		public EntityTypes EntityType => EntityTypes.Exchange;

		public bool IsWorkingTime(DateTime time, bool convertTimeIfNeed = true) 
			=> GetWorkingTime(time, convertTimeIfNeed) != null;

		/// <summary>
		/// Returns false whenever newTime is outside every session. Otherwise it returns true if
		/// prevTime is outside a session or matches a different WorkingTime under !=. It also
		/// returns true for the same weekday on a different date, e.g. two Mondays a week apart.
		/// </summary>
		public bool IsNewSession(DateTime prevTime, DateTime newTime)
		{
			var currentSession = GetWorkingTime(newTime);
			if (currentSession is null)
				return false;

			var prevSession = GetWorkingTime(prevTime);
			if (prevSession is null)
				return true;

			if (currentSession != prevSession)
				return true;
			if (prevTime.DayOfWeek == newTime.DayOfWeek && prevTime.Date != newTime.Date)
				return true;

			return false;
		}

		/// <summary>
		/// With both times inside sessions, weeks are compared by each session's start, so a
		/// session opening Sunday evening counts in that Sunday's week. Otherwise the raw times'
		/// week numbers are compared.
		/// </summary>
		public bool IsNewWeek(DateTime prevTime, DateTime newTime)
		{
			var currentSessionTime = GetWorkingDateTime(newTime);
			var prevSessionTime = GetWorkingDateTime(prevTime);

			if (currentSessionTime is null || prevSessionTime is null)
			{
				var prevWeek = _calendar.GetWeekOfYear(prevTime, CalendarWeekRule.FirstFullWeek, FirstDayOfWeek);
				var newWeek = _calendar.GetWeekOfYear(newTime, CalendarWeekRule.FirstFullWeek, FirstDayOfWeek);
				return prevWeek != newWeek;
			}

			var prevSessionWeek = _calendar.GetWeekOfYear(prevSessionTime.Item1, CalendarWeekRule.FirstFullWeek, FirstDayOfWeek);
			var currentSessionWeek = _calendar.GetWeekOfYear(currentSessionTime.Item1, CalendarWeekRule.FirstFullWeek, FirstDayOfWeek);

			return prevSessionWeek != currentSessionWeek;
		}

		/// <summary>
		/// For the three listed codes the raw calendar months decide. Elsewhere the month of each
		/// session's end is used, and a time outside any session gives false.
		/// </summary>
		public bool IsNewMonth(DateTime prevTime, DateTime newTime)
		{
			if (Code == ExchangeCodes.Forts || Code == ExchangeCodes.Cme || Code == ExchangeCodes.Rts)
				return prevTime.Month != newTime.Month;

			var currentSessionTime = GetWorkingDateTime(newTime);
			var prevSessionTime = GetWorkingDateTime(prevTime);

			if (currentSessionTime is null || prevSessionTime is null)
				return false;

			return prevSessionTime.Item2.Month != currentSessionTime.Item2.Month;
		}

		/// <summary>
		/// These default checks ignore working times and compare only the raw day, week and month
		/// numbers.
		/// </summary>
		public bool IsNewDefaultSession(DateTime prevTime, DateTime newTime) => prevTime.Day != newTime.Day;

		public bool IsNewDefaultWeek(DateTime prevTime, DateTime newTime) =>
			prevTime.GetWeekOfYear() != newTime.GetWeekOfYear();

		public bool IsNewDefaultMonth(DateTime prevTime, DateTime newTime) => prevTime.Month != newTime.Month;

		/// <summary>
		/// The first matching entry in list order wins, so overlapping sessions resolve by
		/// position.
		/// </summary>
		public WorkingTime GetWorkingTime(DateTime time, bool convertTimeIfNeed = true)
		{
			CheckUniversal(ref time);
			var currentTime = !ConvertTradeTimeToLocal && convertTimeIfNeed ? ToLocalTime(time) : time;
			for (var i = 0; i < WorkingTimes.Count; i++)
			{
				var workingTime = WorkingTimes[i];
				if (workingTime.IsWorkingTime(currentTime))
					return workingTime;
			}

			return null;
		}

		public Tuple<DateTime, DateTime> GetWorkingDateTime(DateTime time, bool convertTimeIfNeed = true)
		{
			CheckUniversal(ref time);
			var workingTime = GetWorkingTime(time, convertTimeIfNeed);
			if (workingTime is null)
				return null;

			var isUtcTime = !ConvertTradeTimeToLocal;
			var currentTime = isUtcTime && convertTimeIfNeed ? ToLocalTime(time) : time;
			// Example: local Wednesday 10:00 and StartDay Monday 09:00 give -(3-1) days + 9h, i.e.
			// Monday 09:00 of that week. EndDay Friday 17:00 gives (5-3) days + 17h, i.e. Friday
			// 17:00.
			var daysTimeOffsetStart = TimeSpan.FromDays(-((int)currentTime.DayOfWeek - (int)workingTime.StartDay)).Add(workingTime.StartTime);
			// Offsets past DateTime bounds are clamped to MinValue or MaxValue instead of
			// overflowing in Add.
			var startTime = currentTime.Date.Ticks + daysTimeOffsetStart.Ticks <= DateTime.MinValue.Ticks ? DateTime.MinValue : currentTime.Date.Add(daysTimeOffsetStart);
			var daysTimeOffsetEnd = TimeSpan.FromDays((int)workingTime.EndDay - (int)currentTime.DayOfWeek).Add(workingTime.EndTime);
			var endTime = currentTime.Date.Ticks + daysTimeOffsetEnd.Ticks >= DateTime.MaxValue.Ticks ? DateTime.MaxValue : currentTime.Date.Add(daysTimeOffsetEnd);

			// A clamped MinValue start is not converted back to UTC.
			if (isUtcTime && startTime != DateTime.MinValue)
				startTime = ToUtcTime(startTime);
			if (isUtcTime && startTime != DateTime.MaxValue)
				endTime = ToUtcTime(endTime);
			return Tuple.Create(startTime, endTime);
		}

		public DateTime ToLocalTime(DateTime time)
		{
			CheckUniversal(ref time);
			// Resolves the zone lazily from TimeZone if none is cached, then caches it.
			var timeZoneInfo = _timeZoneInfo ?? (_timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(TimeZone));
			return TimeZoneInfo.ConvertTimeFromUtc(time, timeZoneInfo);
		}

		public DateTime ToUtcTime(DateTime time)
		{
			CheckUniversal(ref time);
			var timeZoneInfo = _timeZoneInfo ?? (_timeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(TimeZone));
			return TimeZoneInfo.ConvertTimeToUtc(time, timeZoneInfo);
		}

		/// <summary>
		/// TimeZoneInfo is assigned through its property so the clone's TimeZone id follows.
		/// WorkingTimes becomes a new list of per-entry clones.
		/// </summary>
		public Exchange Clone() => new Exchange
		{
			Id = Id,
			Code = Code,
			ConvertTradeTimeToLocal = ConvertTradeTimeToLocal,
			ExchangeCode = ExchangeCode,
			Name = Name,
			Country = Country,
			TimeZoneInfo = TimeZoneInfo,
			WorkingTimes = WorkingTimes.Select(x => x.Clone()).ToList(),
			FirstDayOfWeek = FirstDayOfWeek,
		};

		public override string ToString() => Name;

		/// <summary>
		/// Takes the argument by ref so the caller's local copy is replaced before the TimeZoneInfo
		/// conversions, which can reject Local or Utc kinds for another zone.
		/// </summary>
		private static void CheckUniversal(ref DateTime time)
		{
			if (time.Kind != DateTimeKind.Unspecified)
				time = time.ToUnspecifiedKind();
		}
	}
}
