/*
 * Declares protobuf-net contracts for a strategy that holds a list of nodes, each carrying an
 * operation code, a leg and a nested strategy reference. Optional scalars sit in nullable backing
 * fields so that "never set" differs from "set to the default". Getters fall back to the type
 * default, ShouldSerialize* methods tell protobuf-net whether to write the field, and Reset*
 * methods return it to unset. Fields with unknown tags met while reading go to a lazily created
 * extension object.
 */
namespace StrategyDefinition2 { // Namespace: StrategyDefinition2

	[global::ProtoBuf.ProtoContractAttribute()]
	public class StrategyDefinition : global::ProtoBuf.IExtensible
	{
		private global::ProtoBuf.IExtension extensionObject;

		/// <summary>
		/// Null means unset: Aggregation then reads false and nothing is written for tag 1, while
		/// an explicit false is kept and written.
		/// </summary>
		private bool? _aggregation;
		private ExchangeStrategy _exchange_strategy;
		private bool? _native_spread;
		private double? _tick_size = default;
		private double? _price_offset = default;
		private uint? _round_leg_mode = default;
		private uint _node_index = default;
		private readonly System.Collections.Generic.List<StrategyNodeDefinition> _node_definitions = new System.Collections.Generic.List<StrategyNodeDefinition>();
		private string _user_description = default;

		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		// Properties

		[global::ProtoBuf.ProtoMemberAttribute(1, Name = "aggregation")]
		public bool Aggregation
		{
			get { return _aggregation ?? default(bool); }
			set { _aggregation = value; }
		}
		public bool ShouldSerializeAggregation()
		{
			return _aggregation != null;
		}
		public void ResetAggregation()
		{
			_aggregation = default(bool?);
		}

		[global::ProtoBuf.ProtoMemberAttribute(2, Name = "exchange_strategy")]
		public ExchangeStrategy ExchangeStrategy
		{
			get { return _exchange_strategy; }
			set { _exchange_strategy = value; }
		}

		/// <summary>
		/// Declared between tags 2 and 3 but carries tag 9; the tag, not the declaration order,
		/// identifies the field on the wire, so changing it breaks existing payloads.
		/// </summary>
		[global::ProtoBuf.ProtoMemberAttribute(9, Name = "native_spread")]
		public bool NativeSpread
		{
			get { return _native_spread ?? default(bool); }
			set { _native_spread = value; }
		}
		public bool ShouldSerializeNativeSpread()
		{
			return _native_spread != null;
		}
		public void ResetNativeSpread()
		{
			_native_spread = default(bool?);
		}

		/// <summary>
		/// Example: a fresh instance reads TickSize as 0.0 and writes no tag 3. After TickSize =
		/// 0.0 it still reads 0.0, but ShouldSerializeTickSize is true, so 0.0 is written.
		/// ResetTickSize makes it unset again.
		/// </summary>
		[global::ProtoBuf.ProtoMemberAttribute(3, Name = "tick_size")]
		public double TickSize
		{
			get { return _tick_size ?? default(double); }
			set { _tick_size = value; }
		}
		public bool ShouldSerializeTickSize()
		{
			return _tick_size != null;
		}
		public void ResetTickSize()
		{
			_tick_size = default(double?);
		}

		[global::ProtoBuf.ProtoMemberAttribute(4, Name = "price_offset")]
		public double PriceOffset
		{
			get { return _price_offset ?? default(double); }
			set { _price_offset = value; }
		}
		public bool ShouldSerializePriceOffset()
		{
			return _price_offset != null;
		}
		public void ResetPriceOffset()
		{
			_price_offset = default(double?);
		}

		[global::ProtoBuf.ProtoMemberAttribute(5)]
		public uint round_leg_mode
		{
			get { return _round_leg_mode ?? default(uint); }
			set { _round_leg_mode = value; }
		}
		public bool ShouldSerializeround_leg_mode()
		{
			return _round_leg_mode != null;
		}
		public void Resetround_leg_mode()
		{
			_round_leg_mode = default(uint?);
		}

		/// <summary>
		/// IsRequired makes protobuf-net write tag 6 even when the value is 0; with no nullable
		/// field, unset and 0 cannot be told apart here.
		/// </summary>
		[global::ProtoBuf.ProtoMemberAttribute(6, Name = "node_index", IsRequired = true)]
		public uint NodeIndex
		{
			get { return _node_index; }
			set { _node_index = value; }
		}

		/// <summary>
		/// Getter-only list created with the instance, so it is never null; callers and
		/// deserialization both add to this same list rather than replacing it.
		/// </summary>
		[global::ProtoBuf.ProtoMemberAttribute(7, Name = "node_definitions")]
		public global::System.Collections.Generic.List<StrategyNodeDefinition> NodeDefinitions
		{
			get { return _node_definitions; }
		}

		/// <summary>
		/// Reads never return null, but ShouldSerializeUserDescription tests the backing field, so
		/// assigning "" is not the same as never assigning it.
		/// </summary>
		[global::ProtoBuf.ProtoMemberAttribute(8, Name = "user_description")]
		[global::System.ComponentModel.DefaultValue("")]
		public string UserDescription
		{
			get { return _user_description ?? string.Empty; }
			set { _user_description = value; }
		}
		public bool ShouldSerializeUserDescription()
		{
			return _user_description != null;
		}
		public void ResetUserDescription()
		{
			_user_description = default(string);
		}

		[global::ProtoBuf.ProtoContractAttribute()]
		public enum RoundLegMode
		{
			[global::ProtoBuf.ProtoEnumAttribute(Name = "ROUND_LEG_MODE_DOWN")]
			RoundLegModeDown = 1,
			[global::ProtoBuf.ProtoEnumAttribute(Name = "ROUND_LEG_MODE_UP")]
			RoundLegModeUp = 2,
			[global::ProtoBuf.ProtoEnumAttribute(Name = "ROUND_LEG_MODE_MATH")]
			RoundLegModeMath = 3,
		}

	}

	/// <summary>
	/// Field tags start at 2; a tag 1 in incoming data has no member here and lands in the
	/// extension object.
	/// </summary>
	[global::ProtoBuf.ProtoContractAttribute()]
	public class StrategyNodeDefinition : global::ProtoBuf.IExtensible
	{
		private global::ProtoBuf.IExtension extensionObject;

		private uint? _node_operation = default;
		private LegDefinition _leg;
		private NestedStrategy _nested_strategy;

		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		// Properties

		[global::ProtoBuf.ProtoMemberAttribute(2)]
		public uint node_operation
		{
			// An unset value reads as 0, while the nested NodeOperation enum numbers its members
			// from 1, so 0 matches none of them.
			get { return _node_operation ?? default(uint); }
			set { _node_operation = value; }
		}
		public bool ShouldSerializenode_operation()
		{
			return _node_operation != null;
		}
		public void Resetnode_operation()
		{
			_node_operation = default(uint?);
		}

		[global::ProtoBuf.ProtoMemberAttribute(3, Name = "leg")]
		public LegDefinition Leg
		{
			get { return _leg; }
			set { _leg = value; }
		}

		[global::ProtoBuf.ProtoMemberAttribute(4, Name = "nested_strategy")]
		public NestedStrategy NestedStrategy
		{
			get { return _nested_strategy; }
			set { _nested_strategy = value; }
		}

		[global::ProtoBuf.ProtoContractAttribute()]
		public enum NodeOperation
		{
			[global::ProtoBuf.ProtoEnumAttribute(Name = "NODE_OPERATION_SUM")]
			NodeOperationSum = 1,
			[global::ProtoBuf.ProtoEnumAttribute(Name = "NODE_OPERATION_MUL")]
			NodeOperationMul = 2,
			[global::ProtoBuf.ProtoEnumAttribute(Name = "NODE_OPERATION_DIV")]
			NodeOperationDiv = 3,
		}

	}
}
