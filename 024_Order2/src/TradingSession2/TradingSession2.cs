using ProtoBuf;
using System.Collections.Generic;

namespace TradingSession2
{
	/// <summary>
	/// This message defines session open and close offsets for a given day.
	/// </summary>
	[ProtoContract]
	public class SessionDay : IExtensible
	{
		private IExtension extensionObject;

		/// <summary>
		/// Several days share one set of offsets; an empty list means the entry applies to no day.
		/// </summary>
		private readonly List<DayOfWeek> _days_of_week = new List<DayOfWeek>();

		/// <summary>
		/// Every offset is nullable because the comments give "not set" its own meaning, and the
		/// getters turn "not set" into 0 and so hide it.
		/// </summary>
		private long? _pre_open_offset;

		private long? _open_offset;

		private long? _close_offset;

		private long? _post_close_offset;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary>
		/// Enumeration of days of the week with same trading hours.
		/// </summary>
		[ProtoMember(1, Name = "days_of_week")]
		public List<DayOfWeek> DaysOfWeeks => _days_of_week;

		/// <summary>
		/// Sets time offest in UTC when session pre-open begins and order entry starts.
		/// </summary>
		[ProtoMember(2, Name = "pre_open_offset", IsRequired = false, DataFormat = DataFormat.ZigZag)]
		public long PreOpenOffset
		{
			get
			{
				// Returns 0 when unset, and 0 is also a valid offset, so
				// ShouldSerializePreOpenOffset must be checked to know whether a pre-open exists.
				return _pre_open_offset.GetValueOrDefault();
			}
			set
			{
				_pre_open_offset = value;
			}
		}

		/// <summary>
		/// Gets whether the "PreOpenOffset" field is set
		/// </summary>
		public bool ShouldSerializePreOpenOffset()
		{
			// Tag 2 is written only while a value is held; setting 0 explicitly still sends it.
			return _pre_open_offset.HasValue;
		}

		/// <summary>
		/// Resets the "PreOpenOffset" field
		/// </summary>
		public void ResetPreOpenOffset()
		{
			_pre_open_offset = null;
		}

		/// <summary>
		/// Sets time offset in UTC when session opens. If the value is not set, market state will remain in pre-open until corresponded close offset.
		/// </summary>
		[ProtoMember(3, Name = "open_offset", IsRequired = false, DataFormat = DataFormat.ZigZag)]
		public long OpenOffset
		{
			get
			{
				// Unset reads as 0 here, but the documented meaning of unset is that the market
				// stays in pre-open until the close offset, so test ShouldSerializeOpenOffset and
				// not the value.
				return _open_offset.GetValueOrDefault();
			}
			set
			{
				_open_offset = value;
			}
		}

		/// <summary>
		/// Gets whether the "OpenOffset" field is set
		/// </summary>
		public bool ShouldSerializeOpenOffset()
		{
			return _open_offset.HasValue;
		}

		/// <summary>
		/// Resets the "OpenOffset" field
		/// </summary>
		public void ResetOpenOffset()
		{
			// Clearing this changes the schedule's meaning from "opens at the offset" to "stays in
			// pre-open until close".
			_open_offset = null;
		}

		/// <summary>
		/// Sets time offset in UTC when session closes and orderbook clears.
		/// </summary>
		[ProtoMember(4, Name = "close_offset", IsRequired = false, DataFormat = DataFormat.ZigZag)]
		public long CloseOffset
		{
			get
			{
				// Returns 0 when unset; check ShouldSerializeCloseOffset to tell a close at offset
				// 0 from no close.
				return _close_offset.GetValueOrDefault();
			}
			set
			{
				_close_offset = value;
			}
		}

		/// <summary>
		/// Gets whether the "CloseOffset" field is set
		/// </summary>
		public bool ShouldSerializeCloseOffset()
		{
			return _close_offset.HasValue;
		}

		/// <summary>
		/// Resets the "CloseOffset" field
		/// </summary>
		public void ResetCloseOffset()
		{
			_close_offset = null;
		}

		/// <summary>
		/// Sets time offset from UTC when session post-close ends and orders can be canceled.
		/// </summary>
		[ProtoMember(5, Name = "post_close_offset", IsRequired = false, DataFormat = DataFormat.ZigZag)]
		public long PostCloseOffset
		{
			get
			{
				// Returns 0 when unset; check ShouldSerializePostCloseOffset before using the
				// value.
				return _post_close_offset.GetValueOrDefault();
			}
			set
			{
				_post_close_offset = value;
			}
		}

		/// <summary>
		/// Gets whether the "PostCloseOffset" field is set
		/// </summary>
		public bool ShouldSerializePostCloseOffset()
		{
			return _post_close_offset.HasValue;
		}

		/// <summary>
		/// Resets the "PostCloseOffset" field
		/// </summary>
		public void ResetPostCloseOffset()
		{
			_post_close_offset = null;
		}
	}

	/// <summary>
	/// This message defines holiday information.
	/// </summary>
	[ProtoContract]
	public class SessionHoliday : IExtensible
	{
		private IExtension extensionObject;

		/// <summary>
		/// A required ZigZag-encoded field, always written, including when it is 0.
		/// </summary>
		private long _holiday_date;

		private string _holiday_name;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary>
		/// Holiday date.
		/// </summary>
		[ProtoMember(1, Name = "holiday_date", IsRequired = true, DataFormat = DataFormat.ZigZag)]
		public long HolidayDate
		{
			get
			{
				return _holiday_date;
			}
			set
			{
				_holiday_date = value;
			}
		}

		/// <summary>
		/// Holiday name.
		/// </summary>
		[ProtoMember(2, Name = "holiday_name", IsRequired = true)]
		public string HolidayName
		{
			get
			{
				return _holiday_name;
			}
			set
			{
				_holiday_name = value;
			}
		}
	}

	/// <summary>
	/// This message returns session information. The client is notified with updated message when session settings are changed.
	/// </summary>
	[ProtoContract]
	public class SessionInformationReport : IExtensible
	{
		private IExtension extensionObject;

		/// <summary>
		/// Required and ZigZag-encoded, so negative ids take only a few bytes.
		/// </summary>
		private int _session_info_id;

		/// <summary>
		/// Never null; a report with no segments comes out as an empty list.
		/// </summary>
		private readonly List<SessionSegment> _session_segments = new List<SessionSegment>();

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary>
		/// Session identification number.
		/// </summary>
		[ProtoMember(1, Name = "session_info_id", IsRequired = true, DataFormat = DataFormat.ZigZag)]
		public int SessionInfoId
		{
			get
			{
				return _session_info_id;
			}
			set
			{
				_session_info_id = value;
			}
		}

		/// <summary>
		/// Session schedule segments.
		/// </summary>
		[ProtoMember(2, Name = "session_segments")]
		public List<SessionSegment> SessionSegments => _session_segments;
	}

	/// <summary>
	/// This message requests session information to be sent with SessionInformationReport message. 
	/// The client subscribes to the session information until FromUtcTime and ToUtcTime are specified and expired.
	/// </summary>
	[ProtoContract]
	public class SessionInformationRequest : IExtensible
	{
		private IExtension extensionObject;

		private int _session_info_id;

		/// <summary>
		/// Both bounds are nullable because the summary ties the subscription ending to both times
		/// being given; an unset bound is left off the wire, not sent as 0.
		/// </summary>
		private long? _from_utc_time;

		private long? _to_utc_time;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary>
		/// Session identification number.
		/// </summary>
		[ProtoMember(1, Name = "session_info_id", IsRequired = true, DataFormat = DataFormat.ZigZag)]
		public int SessionInfoId
		{
			get
			{
				return _session_info_id;
			}
			set
			{
				_session_info_id = value;
			}
		}

		/// <summary>
		/// Starting time to query session information from.
		/// </summary>
		[ProtoMember(2, Name = "from_utc_time", IsRequired = false, DataFormat = DataFormat.ZigZag)]
		public long FromUtcTime
		{
			get
			{
				// Returns 0 when unset; use ShouldSerializeFromUtcTime to know whether a lower
				// bound was asked for.
				return _from_utc_time.GetValueOrDefault();
			}
			set
			{
				_from_utc_time = value;
			}
		}

		/// <summary>
		/// Gets whether the "FromUtcTime" field is set
		/// </summary>
		public bool ShouldSerializeFromUtcTime()
		{
			// Only bounds that were set are written, which the summary of this request relies on
			// to tell a bounded query from an open subscription.
			return _from_utc_time.HasValue;
		}

		/// <summary>
		/// Resets the "FromUtcTime" field
		/// </summary>
		public void ResetFromUtcTime()
		{
			_from_utc_time = null;
		}

		/// <summary>
		/// Ending time to query session information to.
		/// </summary>
		[ProtoMember(3, Name = "to_utc_time", IsRequired = false, DataFormat = DataFormat.ZigZag)]
		public long ToUtcTime
		{
			get
			{
				// Returns 0 when unset; use ShouldSerializeToUtcTime to tell an unset bound from
				// an explicit 0.
				return _to_utc_time.GetValueOrDefault();
			}
			set
			{
				_to_utc_time = value;
			}
		}

		/// <summary>
		/// Gets whether the "ToUtcTime" field is set
		/// </summary>
		public bool ShouldSerializeToUtcTime()
		{
			return _to_utc_time.HasValue;
		}

		/// <summary>
		/// Resets the "ToUtcTime" field
		/// </summary>
		public void ResetToUtcTime()
		{
			_to_utc_time = null;
		}
	}

	/// <summary>
	/// This message defines session trading hours.
	/// </summary>
	[ProtoContract]
	public class SessionSchedule : IExtensible
	{
		private IExtension extensionObject;

		private string _name;

		/// <summary>
		/// Both lists are readonly and never null; an empty list means no day entries or no
		/// holidays.
		/// </summary>
		private readonly List<SessionDay> _session_days = new List<SessionDay>();

		private readonly List<SessionHoliday> _session_holidays = new List<SessionHoliday>();

		/// <summary>
		/// Nullable so that "not stated" differs from false; the getter reads false in both cases.
		/// </summary>
		private bool? _is_primary;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary>
		/// Session schedule information name.
		/// </summary>
		[ProtoMember(1, Name = "name", IsRequired = true)]
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		/// <summary>
		/// List of session days in the schedule.
		/// </summary>
		[ProtoMember(2, Name = "session_days")]
		public List<SessionDay> SessionDays => _session_days;

		/// <summary>
		/// List of session holidays in the schedule.
		/// </summary>
		[ProtoMember(3, Name = "session_holidays")]
		public List<SessionHoliday> SessionHolidays => _session_holidays;

		/// <summary>
		/// Primary or secondary schedule flag.
		/// </summary>
		[ProtoMember(4, Name = "is_primary", IsRequired = false)]
		public bool IsPrimary
		{
			get
			{
				return _is_primary.GetValueOrDefault();
			}
			set
			{
				_is_primary = value;
			}
		}

		/// <summary>
		/// Gets whether the "IsPrimary" field is set
		/// </summary>
		public bool ShouldSerializeIsPrimary()
		{
			// Tag 4 is written only when set, so an explicit false still goes on the wire.
			return _is_primary.HasValue;
		}

		/// <summary>
		/// Resets the "IsPrimary" field
		/// </summary>
		public void ResetIsPrimary()
		{
			_is_primary = null;
		}
	}
}
