/*
 * Holds the server's answer to a non-time-based bar request as a protobuf-net message. It carries
 * a required request id and status code, optional details text, optional timestamps and flags, and
 * five repeated lists, one per bar kind. Optional scalars are stored in nullable fields, and each
 * getter hides null behind a default value. The paired ShouldSerialize and Reset methods let
 * protobuf-net tell an unset field from zero, and leave unset fields off the wire.
 */
using System.Collections.Generic;
using System.ComponentModel;
using ProtoBuf;
using Shared1;

namespace Historical2
{
	[ProtoContract]
	public class NonTimedBarReport : IExtensible
	{
		/// <summary>
		/// Identifies the request this report answers; being required (tag 1), it is always
		/// written, even when 0.
		/// </summary>
		private uint requestId;

		private uint statusCode;

		/// <summary>
		/// Has no ShouldSerialize pair; a null value is simply left off the wire.
		/// </summary>
		private Text details;

		/// <summary>
		/// Null means the field was absent, which stays distinct from an explicit 0 or false.
		/// </summary>
		private long? invalidatedFromUtcTime;

		private long? invalidatedToUtcTime;

		private long? upToUtcTime;

		private bool? truncatedByBarCount;

		private bool? isReportComplete;

		/// <summary>
		/// Created up front and readonly, so the getter-only list properties are never null;
		/// deserialization adds items to these existing lists.
		/// </summary>
		private readonly List<ConstantVolumeBar> constantVolumeBars = new List<ConstantVolumeBar>();

		private readonly List<PointAndFigureBar> pointAndFigureBars = new List<PointAndFigureBar>();

		private readonly List<RenkoBar> renkoBars = new List<RenkoBar>();

		private readonly List<RangeBar> rangeBars = new List<RangeBar>();

		private readonly List<TickBar> tickBars = new List<TickBar>();

		/// <summary>
		/// Keeps wire fields that match no member here, so they survive a read followed by a write.
		/// </summary>
		private IExtension extensionObject;

		/// <summary>
		/// protobuf-net calls this to reach that store; createIfMissing asks for it to be allocated
		/// on first use.
		/// </summary>
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		[ProtoMember(1, IsRequired = true, Name = "request_id", DataFormat = DataFormat.Default)]
		public uint RequestId
		{
			get
			{
				return requestId;
			}
			set
			{
				requestId = value;
			}
		}

		[ProtoMember(2, IsRequired = true, Name = "status_code", DataFormat = DataFormat.Default)]
		public uint StatusCode
		{
			get
			{
				return statusCode;
			}
			set
			{
				statusCode = value;
			}
		}

		[ProtoMember(3, IsRequired = false, Name = "details", DataFormat = DataFormat.Default)]
		public Text Details
		{
			get
			{
				return details;
			}
			set
			{
				details = value;
			}
		}

		/// <summary>
		/// ZigZag encoding keeps small negative times compact. The getter returns 0 when unset, so
		/// use ShouldSerializeInvalidatedFromUtcTime to tell an absent value from a real 0.
		/// </summary>
		[ProtoMember(4, IsRequired = false, Name = "invalidated_from_utc_time", DataFormat = DataFormat.ZigZag)]
		public long InvalidatedFromUtcTime
		{
			get
			{
				return invalidatedFromUtcTime.GetValueOrDefault();
			}
			set
			{
				invalidatedFromUtcTime = value;
			}
		}

		/// <summary>
		/// protobuf-net finds this method by its name and writes tag 4 only when a value has been
		/// set.
		/// </summary>
		public bool ShouldSerializeInvalidatedFromUtcTime()
		{
			return invalidatedFromUtcTime.HasValue;
		}

		/// <summary>
		/// Returns the field to absent; after this the getter reads 0 and tag 4 is not written.
		/// </summary>
		public void ResetInvalidatedFromUtcTime()
		{
			invalidatedFromUtcTime = null;
		}

		[ProtoMember(5, IsRequired = false, Name = "invalidated_to_utc_time", DataFormat = DataFormat.ZigZag)]
		public long InvalidatedToUtcTime
		{
			get
			{
				return invalidatedToUtcTime.GetValueOrDefault();
			}
			set
			{
				invalidatedToUtcTime = value;
			}
		}

		public bool ShouldSerializeInvalidatedToUtcTime()
		{
			return invalidatedToUtcTime.HasValue;
		}

		public void ResetInvalidatedToUtcTime()
		{
			invalidatedToUtcTime = null;
		}

		/// <summary>
		/// Unlike tags 4 and 5 this uses plain varint encoding, so a negative value takes the full
		/// ten bytes.
		/// </summary>
		[ProtoMember(6, IsRequired = false, Name = "up_to_utc_time", DataFormat = DataFormat.Default)]
		public long UpToUtcTime
		{
			get
			{
				return upToUtcTime.GetValueOrDefault();
			}
			set
			{
				upToUtcTime = value;
			}
		}

		public bool ShouldSerializeUpToUtcTime()
		{
			return upToUtcTime.HasValue;
		}

		public void ResetUpToUtcTime()
		{
			upToUtcTime = null;
		}

		[ProtoMember(7, IsRequired = false, Name = "truncated_by_bar_count", DataFormat = DataFormat.Default)]
		public bool TruncatedByBarCount
		{
			get
			{
				return truncatedByBarCount.GetValueOrDefault();
			}
			set
			{
				truncatedByBarCount = value;
			}
		}

		public bool ShouldSerializeTruncatedByBarCount()
		{
			return truncatedByBarCount.HasValue;
		}

		public void ResetTruncatedByBarCount()
		{
			truncatedByBarCount = null;
		}

		[ProtoMember(8, IsRequired = false, Name = "is_report_complete", DataFormat = DataFormat.Default)]
		[DefaultValue(true)]
		public bool IsReportComplete
		{
			// When the field is absent the getter returns true. Setting false gives HasValue true,
			// so false is written and survives a round trip. ResetIsReportComplete brings back the
			// implied true.
			get
			{
				bool valueOrDefault = isReportComplete.GetValueOrDefault();
				if (isReportComplete.HasValue)
				{
					return valueOrDefault;
				}
				return true;
			}
			set
			{
				isReportComplete = value;
			}
		}

		public bool ShouldSerializeIsReportComplete()
		{
			return isReportComplete.HasValue;
		}

		public void ResetIsReportComplete()
		{
			isReportComplete = null;
		}

		/// <summary>
		/// Tags 9 to 13 are repeated fields, one list per bar kind; an empty list writes nothing.
		/// </summary>
		[ProtoMember(9, Name = "constant_volume_bars", DataFormat = DataFormat.Default)]
		public List<ConstantVolumeBar> ConstantVolumeBars => constantVolumeBars;

		[ProtoMember(10, Name = "point_and_figure_bars", DataFormat = DataFormat.Default)]
		public List<PointAndFigureBar> PointAndFigureBars => pointAndFigureBars;

		[ProtoMember(11, Name = "renko_bars", DataFormat = DataFormat.Default)]
		public List<RenkoBar> RenkoBars => renkoBars;

		[ProtoMember(12, Name = "range_bars", DataFormat = DataFormat.Default)]
		public List<RangeBar> RangeBars => rangeBars;

		[ProtoMember(13, Name = "tick_bars", DataFormat = DataFormat.Default)]
		public List<TickBar> TickBars => tickBars;
	}
}
