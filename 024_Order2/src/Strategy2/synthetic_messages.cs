/*
 * Defines protobuf-net message contracts for the parameters of strategy limit, market and stop
 * orders, for per-leg order settings, and for a synthetic hang record. Every class implements
 * IExtensible, so fields the contract does not declare are kept in a lazily created extension
 * object. Optional scalars use nullable backing fields: the getter returns the type's default when
 * the field is unset, and ShouldSerialize/Reset pairs let protobuf-net write the field only after
 * it was assigned. Required fields use plain backing fields. Several enums are declared, but the
 * matching properties are plain uint, so callers cast enum values in and out themselves.
 */
using System;
using System.Collections.Generic;

namespace Strategy2
{
    /// <summary>
    /// Limit-order settings for one strategy node, including overfill handling, lot alignment,
    /// pricing, price shifting and per-leg descriptions.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class StrategyLimitOrderParameters : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Holds fields this contract does not declare. GetExtensionObject with createIfMissing
        /// false can return null. With true it creates the object on demand, so unknown fields read
        /// from a message are kept when it is written again.
        /// </summary>
        private global::ProtoBuf.IExtension __pbn__extensionData;

        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) =>
            global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        /// <summary>
        /// Enum values start at 1. The 0 that the uint properties below return when unset matches
        /// no member of any enum here.
        /// </summary>
        [global::ProtoBuf.ProtoContract()]
        public enum OverfillMode
        {
            [global::ProtoBuf.ProtoEnum(Name = @"OVERFILL_MODE_MANUAL")]
            OverfillModeManual = 1,
            [global::ProtoBuf.ProtoEnum(Name = @"OVERFILL_MODE_AUTOMATIC_HEDGING")]
            OverfillModeAutomaticHedging = 2,
            [global::ProtoBuf.ProtoEnum(Name = @"OVERFILL_MODE_AVOID_OVERFILLS")]
            OverfillModeAvoidOverfills = 3,
        }

        [global::ProtoBuf.ProtoContract()]
        public enum PricingMethod
        {
            [global::ProtoBuf.ProtoEnum(Name = @"PRICING_METHOD_INDEPENDENT_LOT_PRICE")]
            PricingMethodIndependentLotPrice = 1,
            [global::ProtoBuf.ProtoEnum(Name = @"PRICING_METHOD_AVERAGE_ORDER_PRICE")]
            PricingMethodAverageOrderPrice = 2,
        }

        [global::ProtoBuf.ProtoContract()]
        public enum AlignToStrategyLots
        {
            [global::ProtoBuf.ProtoEnum(Name = @"ALIGN_TO_STRATEGY_LOTS_NONE")]
            AlignToStrategyLotsNone = 1,
            [global::ProtoBuf.ProtoEnum(Name = @"ALIGN_TO_STRATEGY_LOTS_SECONDARY_ONLY")]
            AlignToStrategyLotsSecondaryOnly = 2,
            [global::ProtoBuf.ProtoEnum(Name = @"ALIGN_TO_STRATEGY_LOTS_ALL")]
            AlignToStrategyLotsAll = 3,
        }

        /// <summary>
        /// IsRequired makes protobuf-net write node_index even when it is 0, and expect it when
        /// reading. The nodeIndex field has no unset state.
        /// </summary>
        private uint nodeIndex;
        [global::ProtoBuf.ProtoMember(1, Name = @"node_index", IsRequired = true)]
        public uint NodeIndex
        {
            get { return this.nodeIndex; }
            set { this.nodeIndex = value; }
        }


        /// <summary>
        /// Nullable so that an assigned false can be told apart from a value that was never set.
        /// </summary>
        private bool? _replenishOnPrimaryFill;
        [global::ProtoBuf.ProtoMember(2, Name = @"replenish_on_primary_fill")]
        public bool ReplenishOnPrimaryFill
        {
            get { return this._replenishOnPrimaryFill ?? default; }
            set { this._replenishOnPrimaryFill = value; }
        }

        /// <summary>
        /// protobuf-net calls ShouldSerialize plus the property name to decide whether to emit the
        /// field. This returns true after any setter call, including one that assigns false.
        /// </summary>
        public bool ShouldSerializeReplenishOnPrimaryFill() => this._replenishOnPrimaryFill != null;
        /// <summary>
        /// Returns the field to unset: it is omitted on write and the getter yields false again.
        /// </summary>
        public void ResetReplenishOnPrimaryFill() => this._replenishOnPrimaryFill = null;

        /// <summary>
        /// Holds an OverfillMode number as a raw uint. For example, assigning
        /// (uint)OverfillMode.OverfillModeAvoidOverfills stores 3, and ShouldSerializeoverfill_mode
        /// then returns true. With no Name on the attribute, the property name is used as the field
        /// name.
        /// </summary>
        private uint? _overfill_mode;

        /// <summary>
        ///  Describes the type of overfill the order supports.
        /// </summary>
        [global::ProtoBuf.ProtoMember(3)]
        public uint overfill_mode
        {
            get { return this._overfill_mode ?? default; }
            set { this._overfill_mode = value; }
        }

        /// <summary>
        /// The method names repeat the property names exactly, including lower case and
        /// underscores, because protobuf-net finds them by that pattern.
        /// </summary>
        public bool ShouldSerializeoverfill_mode() => this._overfill_mode != null;
        public void Resetoverfill_mode() => this._overfill_mode = null;

        /// <summary>
        /// Holds an AlignToStrategyLots number as a raw uint. When unset it reads as 0, which is
        /// not an enum member.
        /// </summary>
        private uint? _align_to_strategy_lots;
        [global::ProtoBuf.ProtoMember(4)]
        public uint align_to_strategy_lots
        {
            get { return this._align_to_strategy_lots ?? default; }
            set { this._align_to_strategy_lots = value; }
        }

        public bool ShouldSerializealign_to_strategy_lots() => this._align_to_strategy_lots != null;
        public void Resetalign_to_strategy_lots() => this._align_to_strategy_lots = null;

        /// <summary>
        /// Holds a PricingMethod number as a raw uint. 1 is independent lot price and 2 is average
        /// order price.
        /// </summary>
        private uint? _pricing_method;
        [global::ProtoBuf.ProtoMember(5)]
        public uint pricing_method
        {
            get { return this._pricing_method ?? default; }
            set { this._pricing_method = value; }
        }

        public bool ShouldSerializepricing_method() => this._pricing_method != null;
        public void Resetpricing_method() => this._pricing_method = null;

        /// <summary>
        /// A nested message held by reference. Null means absent, and protobuf-net writes nothing
        /// for it.
        /// </summary>
        private PriceShifting priceShifting;
        [global::ProtoBuf.ProtoMember(6, Name = @"price_shifting")]
        public PriceShifting PriceShifting
        {
            get { return this.priceShifting; }
            set { this.priceShifting = value; }
        }

        /// <summary>
        /// Readonly and has no setter, so the list is never null. Deserialization adds decoded
        /// items to this same instance, and an empty list puts nothing on the wire.
        /// </summary>
        private readonly global::System.Collections.Generic.List<LimitOrderLegDescription> legDescriptions = new global::System.Collections.Generic.List<LimitOrderLegDescription>();

        [global::ProtoBuf.ProtoMember(7, Name = @"leg_descriptions")]
        public global::System.Collections.Generic.List<LimitOrderLegDescription> LegDescriptions
        {
            get { return this.legDescriptions; }
        }
    }

    /// <summary>
    /// Market-order settings for one strategy node. It carries only the required node index and the
    /// optional replenish flag.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class StrategyMarketOrderParameters : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Same extension-object handling as in the other contracts, preserving undeclared fields
        /// across a read and write.
        /// </summary>
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) =>
            global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        private uint nodeIndex;
        [global::ProtoBuf.ProtoMember(1, Name = @"node_index", IsRequired = true)]
        public uint NodeIndex
        {
            get { return this.nodeIndex; }
            set { this.nodeIndex = value; }
        }

        private bool? _replenishOnPrimaryFill;
        [global::ProtoBuf.ProtoMember(2, Name = @"replenish_on_primary_fill")]
        public bool ReplenishOnPrimaryFill
        {
            get { return this._replenishOnPrimaryFill ?? default; }
            set { this._replenishOnPrimaryFill = value; }
        }

        public bool ShouldSerializeReplenishOnPrimaryFill() => this._replenishOnPrimaryFill != null;
        public void ResetReplenishOnPrimaryFill() => this._replenishOnPrimaryFill = null;
    }


    /// <summary>
    /// Per-leg order settings for one strategy node. All fields except node_index are optional.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class StrategyOrderLegParameters : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) =>
            global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        private uint nodeIndex;
        [global::ProtoBuf.ProtoMember(1, Name = @"node_index", IsRequired = true)]
        public uint NodeIndex
        {
            get { return this.nodeIndex; }
            set { this.nodeIndex = value; }
        }

        private int? _accountId;
        /// <summary>
        /// ZigZag encoding stores a negative account id in a few bytes instead of ten. The peer's
        /// definition must use the signed zigzag type for field 2 to decode it correctly.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, Name = @"account_id", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        public int AccountId
        {
            get { return this._accountId ?? default; }
            set { this._accountId = value; }
        }

        public bool ShouldSerializeAccountId() => this._accountId != null;
        public void ResetAccountId() => this._accountId = null;

        /// <summary>
        /// A raw uint with no enum declared here. An unset value reads as 0, and
        /// ShouldSerializeOpenCloseInstruction tells it apart from an assigned 0.
        /// </summary>
        private uint? _openCloseInstruction;
        [global::ProtoBuf.ProtoMember(3, Name = @"open_close_instruction")]
        public uint OpenCloseInstruction
        {
            get { return this._openCloseInstruction ?? default; }
            set { this._openCloseInstruction = value; }
        }

        public bool ShouldSerializeOpenCloseInstruction() => this._openCloseInstruction != null;
        public void ResetOpenCloseInstruction() => this._openCloseInstruction = null;

        /// <summary>
        /// Also a raw uint, optional with the same unset-versus-zero rule as OpenCloseInstruction.
        /// </summary>
        private uint? _speculationType;
        [global::ProtoBuf.ProtoMember(4, Name = @"speculation_type")]
        public uint SpeculationType
        {
            get { return this._speculationType ?? default; }
            set { this._speculationType = value; }
        }

        public bool ShouldSerializeSpeculationType() => this._speculationType != null;
        public void ResetSpeculationType() => this._speculationType = null;
    }


    [global::ProtoBuf.ProtoContract()]
    public class StrategyStopOrderParameters : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) =>
            global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        /// <summary>
        /// Which side of the market the stop is tied to. The value is carried in the uint stop_side
        /// field below.
        /// </summary>
        [global::ProtoBuf.ProtoContract()]
        public enum StopSide
        {
            [global::ProtoBuf.ProtoEnum(Name = @"STOP_SIDE_BID")]
            StopSideBid = 1,
            [global::ProtoBuf.ProtoEnum(Name = @"STOP_SIDE_ASK")]
            StopSideAsk = 2,
        }

        private uint nodeIndex;
        [global::ProtoBuf.ProtoMember(1, Name = @"node_index", IsRequired = true)]
        public uint NodeIndex
        {
            get { return this.nodeIndex; }
            set { this.nodeIndex = value; }
        }

        /// <summary>
        /// Required and not nullable, so it is always written. If it is never assigned it goes out
        /// as 0, which matches neither StopSideBid (1) nor StopSideAsk (2).
        /// </summary>
        private uint stopSide;
        [global::ProtoBuf.ProtoMember(2, IsRequired = true)]
        public uint stop_side
        {
            get { return this.stopSide; }
            set { this.stopSide = value; }
        }

        private bool? _replenishOnPrimaryFill;


        [global::ProtoBuf.ProtoMember(3, Name = @"replenish_on_primary_fill")]
        public bool ReplenishOnPrimaryFill
        {
            get { return this._replenishOnPrimaryFill ?? default; }
            set { this._replenishOnPrimaryFill = value; }
        }

        public bool ShouldSerializeReplenishOnPrimaryFill() => this._replenishOnPrimaryFill != null;
        public void ResetReplenishOnPrimaryFill() => this._replenishOnPrimaryFill = null;
    }

    /// <summary>
    /// A synthetic hang, identified by hang_id, with the quantity left hanging and the ids of the
    /// orders involved.
    /// </summary>
    [global::ProtoBuf.ProtoContract()]
    public class SyntheticHang : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension __pbn__extensionData;
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) =>
            global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        private int hangId;

        /// <summary>
        /// Required and zigzag-encoded, so hang_id is always written, even when 0, and negative ids
        /// stay compact.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, Name = @"hang_id", DataFormat = global::ProtoBuf.DataFormat.ZigZag, IsRequired = true)]
        public int HangId
        {
            get { return this.hangId; }
            set { this.hangId = value; }
        }

        /// <summary>
        /// The older integer quantity is marked Obsolete on tag 2, while HungQty on tag 4 carries
        /// the decimal form. Both can be present in one message, and nothing here keeps them
        /// consistent.
        /// </summary>
        private uint? _uint32HungQty;
        [global::ProtoBuf.ProtoMember(2, Name = @"uint32_hung_qty")]
        [global::System.ObsoleteAttribute]
        public uint Uint32HungQty
        {
            get { return this._uint32HungQty ?? default; }
            set { this._uint32HungQty = value; }
        }

        public bool ShouldSerializeUint32HungQty() => this._uint32HungQty != null;
        public void ResetUint32HungQty() => this._uint32HungQty = null;

        /// <summary>
        /// A nested message reference. Null means no decimal quantity is written.
        /// </summary>
        private Cqg.Decimal hungQty;
        [global::ProtoBuf.ProtoMember(4, Name = @"hung_qty")]
        public Cqg.Decimal HungQty
        {
            get { return this.hungQty; }
            set { this.hungQty = value; }
        }

        /// <summary>
        /// Declared after tag 4 but numbered 3. Fields are identified on the wire by tag number,
        /// not by declaration order. The list is readonly and never null, and repeated strings
        /// decode by appending to it.
        /// </summary>
        private readonly global::System.Collections.Generic.List<string> orderIds = new global::System.Collections.Generic.List<string>();

        [global::ProtoBuf.ProtoMember(3, Name = @"order_ids")]
        public global::System.Collections.Generic.List<string> OrderIds
        {
            get { return this.orderIds; }
        }
    }
}
