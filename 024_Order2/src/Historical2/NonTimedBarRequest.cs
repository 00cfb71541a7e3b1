/*
 * Describes a request for non-time-based bars as a protobuf-net message. It carries a required
 * request id, a numeric request type, optional continuation parameters, contract id, bar range and
 * tick types, and one parameter block per bar kind. Optional scalars use nullable backing fields
 * with ShouldSerialize and Reset pairs, so unset values stay off the wire. Reference fields are
 * omitted when null.
 */
using ProtoBuf;

namespace Historical2
{
	[ProtoContract]
	public class NonTimedBarRequest : IExtensible
	{
		/// <summary>
		/// Lists the values meant for request_type. The property stores a raw uint, so cast to and
		/// from this enum when setting or reading it.
		/// </summary>
		[ProtoContract]
		public enum RequestType
		{
			[ProtoEnum(Name = "REQUEST_TYPE_GET")]
			RequestTypeGet = 1,
			[ProtoEnum(Name = "REQUEST_TYPE_SUBSCRIBE")]
			RequestTypeSubscribe = 2,
			[ProtoEnum(Name = "REQUEST_TYPE_DROP")]
			RequestTypeDrop = 3
		}

		/// <summary>
		/// Required tag 1, so it is always written, even when 0.
		/// </summary>
		private uint requestId;

		private uint? requestType;

		private ContinuationParameters continuationParameters;

		private uint? contractId;

		private BarRange barRange;

		private uint[] tickTypes;

		private ConstantVolumeBarParameters constantVolumeBarParameters;

		private PointAndFigureParameters pointAndFigureParameters;

		private RenkoBarParameters renkoBarParameters;

		private RangeBarParameters rangeBarParameters;

		private TickBarParameters tickBarParameters;

		/// <summary>
		/// Keeps wire fields that match no member here, so they survive a read followed by a write.
		/// </summary>
		private IExtension extensionObject;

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

		/// <summary>
		/// Typed as uint rather than RequestType, so any number passes through unchecked. An unset
		/// value reads as 0, which matches no RequestType member.
		/// </summary>
		[ProtoMember(2)]
		public uint request_type
		{
			get
			{
				return requestType.GetValueOrDefault();
			}
			set
			{
				requestType = value;
			}
		}

		/// <summary>
		/// protobuf-net links this method to the property by its exact name. Renaming one without
		/// the other breaks that link.
		/// </summary>
		public bool ShouldSerializerequest_type()
		{
			return requestType.HasValue;
		}

		public void Resetrequest_type()
		{
			requestType = null;
		}

		[ProtoMember(3, IsRequired = false, Name = "continuation_parameters", DataFormat = DataFormat.Default)]
		public ContinuationParameters ContinuationParameters
		{
			get
			{
				return continuationParameters;
			}
			set
			{
				continuationParameters = value;
			}
		}

		/// <summary>
		/// Reads 0 when unset; use ShouldSerializeContractId to tell a missing id from 0.
		/// </summary>
		[ProtoMember(4, IsRequired = false, Name = "contract_id", DataFormat = DataFormat.Default)]
		public uint ContractId
		{
			get
			{
				return contractId.GetValueOrDefault();
			}
			set
			{
				contractId = value;
			}
		}

		public bool ShouldSerializeContractId()
		{
			return contractId.HasValue;
		}

		public void ResetContractId()
		{
			contractId = null;
		}

		[ProtoMember(5, IsRequired = false, Name = "bar_range", DataFormat = DataFormat.Default)]
		public BarRange BarRange
		{
			get
			{
				return barRange;
			}
			set
			{
				barRange = value;
			}
		}

		/// <summary>
		/// Tag 10 sits between tags 5 and 6 in declaration order. The wire tag, not the position in
		/// the class, identifies the field. A null array writes nothing.
		/// </summary>
		[ProtoMember(10, IsRequired = false, Name = "tick_types", DataFormat = DataFormat.Default)]
		public uint[] TickTypes
		{
			get
			{
				return tickTypes;
			}
			set
			{
				tickTypes = value;
			}
		}

		/// <summary>
		/// Tags 6 to 9 and 11 each hold settings for one bar kind, matching the kinds of the
		/// report's bar lists.
		/// </summary>
		[ProtoMember(6, IsRequired = false, Name = "constant_volume_bar_parameters", DataFormat = DataFormat.Default)]
		public ConstantVolumeBarParameters ConstantVolumeBarParameters
		{
			get
			{
				return constantVolumeBarParameters;
			}
			set
			{
				constantVolumeBarParameters = value;
			}
		}

		[ProtoMember(7, IsRequired = false, Name = "point_and_figure_parameters", DataFormat = DataFormat.Default)]
		public PointAndFigureParameters PointAndFigureParameters
		{
			get
			{
				return pointAndFigureParameters;
			}
			set
			{
				pointAndFigureParameters = value;
			}
		}

		[ProtoMember(8, IsRequired = false, Name = "renko_bar_parameters", DataFormat = DataFormat.Default)]
		public RenkoBarParameters RenkoBarParameters
		{
			get
			{
				return renkoBarParameters;
			}
			set
			{
				renkoBarParameters = value;
			}
		}

		[ProtoMember(9, IsRequired = false, Name = "range_bar_parameters", DataFormat = DataFormat.Default)]
		public RangeBarParameters RangeBarParameters
		{
			get
			{
				return rangeBarParameters;
			}
			set
			{
				rangeBarParameters = value;
			}
		}

		/// <summary>
		/// Tag 11 comes after tick_types at 10, so tag order differs from declaration order; null
		/// leaves this block off the wire.
		/// </summary>
		[ProtoMember(11, IsRequired = false, Name = "tick_bar_parameters", DataFormat = DataFormat.Default)]
		public TickBarParameters TickBarParameters
		{
			get
			{
				return tickBarParameters;
			}
			set
			{
				tickBarParameters = value;
			}
		}
	}
}
