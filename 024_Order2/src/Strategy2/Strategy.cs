/*
 * Defines protobuf-net contracts: two messages whose only field is a repeated list, one of
 * strategy name strings and one of AlgoStrategyDefinition messages, plus GoMarket, which
 * identifies an order by a required account id and order id with an optional hang id and time.
 * Optional GoMarket scalars keep nullable backing fields, so the serializer can tell an unset
 * field from a zero value. Every class keeps unrecognised fields in an extension object so they
 * survive a round trip.
 */
using System.Collections.Generic;
using ProtoBuf;
using StrategyDefinition2;

namespace Strategy2
{
	[ProtoContract]
	public class AlgoStrategyDefinitionReport : IExtensible
	{
		private IExtension extensionObject;

		private readonly List<AlgoStrategyDefinition> algoStrategyDefinitions = new List<AlgoStrategyDefinition>();

		public AlgoStrategyDefinitionReport()
		{
		}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary>
		/// Getter only: decoded definitions are appended to this list, and callers add entries to
		/// it rather than replacing it.
		/// </summary>
		[ProtoMember(1, Name = "algo_strategy_definitions")]
		public List<AlgoStrategyDefinition> AlgoStrategyDefinitions
		{
			get
			{
				return algoStrategyDefinitions;
			}
		}
	}

	[ProtoContract]
	public class AlgoStrategyDefinitionRequest : IExtensible
	{
		private IExtension extensionObject;

		private readonly List<string> algoStrategies = new List<string>();

		public AlgoStrategyDefinitionRequest()
		{
		}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		[ProtoMember(1, Name = "algo_strategies")]
		public List<string> AlgoStrategies
		{
			get
			{
				return algoStrategies;
			}
		}
	}
	[ProtoContract]
	public class GoMarket : IExtensible
	{
		private IExtension extensionObject;

		private int accountId;

		private string orderId;

		/// <summary>
		/// Null means absent; the HangId getter then returns 0, so only ShouldSerializeHangId shows
		/// whether a hang id was given.
		/// </summary>
		private int? hangId;

		private long? whenUtcTime;

		private System.DateTime? whenUtcTimestamp;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary>
		/// ZigZag encoding keeps small negative ids short on the wire, and IsRequired makes the
		/// field written even when it is zero.
		/// </summary>
		[ProtoMember(1, Name = "account_id", DataFormat = DataFormat.ZigZag, IsRequired = true)]
		public int AccountId
		{
			get
			{
				return accountId;
			}
			set
			{
				accountId = value;
			}
		}

		[ProtoMember(2, Name = "order_id", IsRequired = true)]
		public string OrderId
		{
			get
			{
				return orderId;
			}
			set
			{
				orderId = value;
			}
		}

		[ProtoMember(3, Name = "hang_id", DataFormat = DataFormat.ZigZag)]
		public int HangId
		{
			get
			{
				return hangId.GetValueOrDefault();
			}
			set
			{
				hangId = value;
			}
		}

		public bool ShouldSerializeHangId()
		{
			return hangId.HasValue;
		}

		public void ResetHangId()
		{
			hangId = null;
		}

		/// <summary>
		/// Marked obsolete but still serialized under tag 4 whenever set; nothing here keeps it
		/// consistent with the timestamp in tag 5.
		/// </summary>
		[ProtoMember(4, Name = "when_utc_time", DataFormat = DataFormat.ZigZag)]
		[global::System.Obsolete]
		public long WhenUtcTime
		{
			get
			{
				return whenUtcTime.GetValueOrDefault();
			}
			set
			{
				whenUtcTime = value;
			}
		}

		public bool ShouldSerializeWhenUtcTime()
		{
			return whenUtcTime.HasValue;
		}

		public void ResetWhenUtcTime()
		{
			whenUtcTime = null;
		}

		/// <summary>
		/// WellKnown writes the DateTime as a google.protobuf.Timestamp; a null value leaves the
		/// field out of the encoding.
		/// </summary>
		[ProtoMember(5, Name = "when_utc_timestamp", DataFormat = DataFormat.WellKnown)]
		public System.DateTime? WhenUtcTimestamp
		{
			get
			{
				return whenUtcTimestamp;
			}
			set
			{
				whenUtcTimestamp = value;
			}
		}
	}
}
