/*
 * Defines protocol-buffer messages, serialized with protobuf-net, for asking about and describing
 * market state attributes, option maturities, symbol resolution and tick sizes. Request messages
 * carry one required key (a group id, an underlying contract id or a symbol), and the report
 * messages carry lists of metadata or a single metadata record. Optional scalar fields share one
 * pattern: a nullable private backing field records whether the value was ever set, the public
 * property hides that by returning a default, and a ShouldSerialize method tells the serializer
 * whether to write the field. Each message keeps wire fields it does not declare in its own
 * extension object.
 */
using global::System;
using global::System.Collections.Generic;
using global::ProtoBuf;

namespace Metadata2
{
    /// <summary>Holds the metadata about a MarketStateAttribute.</summary>
    [global::ProtoBuf.ProtoContract]
    public class MarketStateAttributeMetadata : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Backs repeated field 3. The list is created once and never replaced, so deserializing
        /// appends the parsed entries to it. Callers change its contents with Add or Clear rather
        /// than by assignment.
        /// </summary>
        private readonly global::System.Collections.Generic.List<MarketStateValueMetadata> _value_metadata = new global::System.Collections.Generic.List<MarketStateValueMetadata>();
        /// <summary>Holds the fully qualified name of the MarkeStateAttribute.</summary>
        [global::ProtoBuf.ProtoMember(1, Name=@"name")]
        [global::System.ComponentModel.DefaultValue("")]
        public string Name
        {
            // An unset name reads as "", so callers cannot tell unset from empty through this
            // property; ShouldSerializeName tells them apart. Assigning null returns the field to
            // unset.
            get => __pbn__Name ?? "";
            set => __pbn__Name = value;
        }

        /// <summary>
        /// protobuf-net finds this method by its name and uses it to decide whether to write field
        /// 1. An explicitly assigned "" is still written, because only null counts as absent.
        /// </summary>
        public bool ShouldSerializeName() => __pbn__Name != null;

        /// <summary>
        /// Puts the field back to unset, so it is dropped on the next serialize and Name reads as
        /// "" again.
        /// </summary>
        public void ResetName() => __pbn__Name = null;

        /// <summary>Holds the level of the market state data.</summary>
        [global::ProtoBuf.ProtoMember(2, Name=@"level")]
        public uint Level
        {
            // For example, setting Level = 0 stores 0 in the backing field. The getter then
            // returns 0, exactly as it does when unset, but ShouldSerializeLevel returns true, so
            // a zero is written on the wire.
            get => __pbn__Level ?? default(uint);
            set => __pbn__Level = value;
        }

        public bool ShouldSerializeLevel() => __pbn__Level != null;

        public void ResetLevel() => __pbn__Level = null;

        /// <summary>
        /// The property is getter-only, so protobuf-net fills the existing list. An empty list
        /// writes nothing for field 3.
        /// </summary>
        [global::ProtoBuf.ProtoMember(3, Name=@"value_metadata")]
        public global::System.Collections.Generic.List<MarketStateValueMetadata> ValueMetadatas => _value_metadata;

        /// <summary>Holds the indicator on deleted records.</summary>
        [global::ProtoBuf.ProtoMember(4, Name=@"deleted")]
        public bool Deleted
        {
            // Reads false both when unset and when explicitly set to false; only the nullable
            // backing field tells these two cases apart.
            get => __pbn__Deleted ?? default(bool);
            set => __pbn__Deleted = value;
        }

        public bool ShouldSerializeDeleted() => __pbn__Deleted != null;

        public void ResetDeleted() => __pbn__Deleted = null;

        /// <summary>
        /// Holds the wire fields whose numbers this class does not declare, so they can be kept. It
        /// stays null until something is stored in it.
        /// </summary>
        private global::ProtoBuf.IExtension __pbn__extensionData;

        /// <summary>
        /// protobuf-net calls this explicit interface implementation. With createIfMissing set to
        /// false it can return null when nothing has been stored; with true it allocates the holder
        /// in the referenced field.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        /// <summary>
        /// Null means field 1 was never set or has been reset; any non-null string, even an empty
        /// one, counts as present.
        /// </summary>
        private string __pbn__Name;

        /// <summary>
        /// A nullable field, so the value 0 and the unset state are stored as different things.
        /// </summary>
        private uint? __pbn__Level;

        private bool? __pbn__Deleted;
    }

    /// <summary>Holds a collection of <see cref="MarketStateAttributeMetadata" /> objects.</summary>
    [global::ProtoBuf.ProtoContract]
    public class MarketStateMetadataReport : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Each entry is one attribute with its own nested list of values. Entries go on the wire
        /// in list order.
        /// </summary>
        private readonly global::System.Collections.Generic.List<MarketStateAttributeMetadata> _market_state_attribute_metadata = new global::System.Collections.Generic.List<MarketStateAttributeMetadata>();
        [global::ProtoBuf.ProtoMember(1, Name=@"market_state_attribute_metadata")]
        public global::System.Collections.Generic.List<MarketStateAttributeMetadata> MarketStateAttributeMetadatas => _market_state_attribute_metadata;

        private global::ProtoBuf.IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
    }

    /// <summary>Holds the request to get a MarketStateMetadataReport.</summary>
    [global::ProtoBuf.ProtoContract]
    public class MarketStateMetadataRequest : global::ProtoBuf.IExtensible
    {
        /// <summary>Holds the ID of the MarketStateGroup for which to retreive metadata.</summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"market_state_group_id", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        public int MarketStateGroupId { get; set; }

        /// <summary>
        /// MarketStateGroupId is required, so it is written even when it is 0. Its ZigZag format
        /// encodes a small negative id such as -1 as the varint 1, instead of the ten bytes a plain
        /// negative int would take.
        /// </summary>
        private global::ProtoBuf.IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
    }

    /// <summary>Holds the metadata about a market state value.</summary>
    [global::ProtoBuf.ProtoContract]
    public class MarketStateValueMetadata : global::ProtoBuf.IExtensible
    {
        /// <summary>Holds the value of the market state attribute.</summary>
        [global::ProtoBuf.ProtoMember(1, Name=@"value")]
        [global::System.ComponentModel.DefaultValue("")]
        public string Value
        {
            // Follows the same unset-as-empty rule as Name. Value and Description are tracked, set
            // and reset independently of each other.
            get => __pbn__Value ?? "";
            set => __pbn__Value = value;
        }

        public bool ShouldSerializeValue() => __pbn__Value != null;

        public void ResetValue() => __pbn__Value = null;

        /// <summary>Holds the description of the value.</summary>
        [global::ProtoBuf.ProtoMember(2, Name=@"description")]
        [global::System.ComponentModel.DefaultValue("")]
        public string Description
        {
            get => __pbn__Description ?? "";
            set => __pbn__Description = value;
        }

        public bool ShouldSerializeDescription() => __pbn__Description != null;

        public void ResetDescription() => __pbn__Description = null;

        /// <summary>Holds the indicator on deleted records.</summary>
        [global::ProtoBuf.ProtoMember(3, Name=@"deleted")]
        public bool Deleted
        {
            // A value that is unset and a value set to false both read as false;
            // ShouldSerializeDeleted alone reveals which case applies.
            get => __pbn__Deleted ?? default(bool);
            set => __pbn__Deleted = value;
        }

        public bool ShouldSerializeDeleted() => __pbn__Deleted != null;

        public void ResetDeleted() => __pbn__Deleted = null;

        private global::ProtoBuf.IExtension __pbn__extensionData;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        private string __pbn__Value;

        private string __pbn__Description;

        private bool? __pbn__Deleted;
    }

    /// <summary>Holds a collection of OptionMaturityMetadata.</summary>
    [global::ProtoBuf.ProtoContract]
    public class OptionMaturityListReport : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Field 1 is repeated and filled in place when the message is parsed; an empty list means
        /// that no maturities were sent.
        /// </summary>
        private readonly global::System.Collections.Generic.List<OptionMaturityMetadata> _option_maturities = new global::System.Collections.Generic.List<OptionMaturityMetadata>();
        [global::ProtoBuf.ProtoMember(1, Name=@"option_maturities")]
        public global::System.Collections.Generic.List<OptionMaturityMetadata> OptionMaturities => _option_maturities;

        private global::ProtoBuf.IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
    }

    /// <summary>Holds the request to get OptionMaturityListReport.</summary>
    [global::ProtoBuf.ProtoContract]
    public class OptionMaturityListRequest : global::ProtoBuf.IExtensible
    {
        /// <summary>Holds id of the underlying contract.</summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"underlying_contract_id")]
        public uint UnderlyingContractId { get; set; }

        /// <summary>
        /// UnderlyingContractId is required and unsigned, so it is always written as a plain
        /// varint, including when it is 0.
        /// </summary>
        private global::ProtoBuf.IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
    }

    /// <summary>metadata for option maturity at this server</summary>
    [global::ProtoBuf.ProtoContract]
    public class OptionMaturityMetadata : global::ProtoBuf.IExtensible
    {
        /// <summary>
        /// Id, Name and Description are required plain properties. Unlike the optional fields
        /// below, they have no nullable backing field and no ShouldSerialize method, so the
        /// property value is their only state.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"id")]
        public string Id { get; set; }

        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"name")]
        public string Name { get; set; }

        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"description")]
        public string Description { get; set; }

        [global::ProtoBuf.ProtoMember(4, Name=@"cfi_code")]
        [global::System.ComponentModel.DefaultValue("")]
        public string CfiCode
        {
            // An unset CFI code reads as "", and ResetCfiCode returns the field to that unset
            // state.
            get => __pbn__CfiCode ?? "";
            set => __pbn__CfiCode = value;
        }

        public bool ShouldSerializeCfiCode() => __pbn__CfiCode != null;

        public void ResetCfiCode() => __pbn__CfiCode = null;

        /// <summary>
        /// Deleted is field 7. Fields are identified on the wire by their numbers, not by the order
        /// they are declared in, so Reserved1, which is declared later as field 5, still reads and
        /// writes correctly.
        /// </summary>
        [global::ProtoBuf.ProtoMember(7, Name=@"deleted")]
        public bool Deleted
        {
            get => __pbn__Deleted ?? default(bool);
            set => __pbn__Deleted = value;
        }

        public bool ShouldSerializeDeleted() => __pbn__Deleted != null;

        public void ResetDeleted() => __pbn__Deleted = null;

        /// <summary>
        /// The ZigZag format maps -1 to 1 and 1 to 2, which keeps small signed values short on the
        /// wire. An unset value reads as 0.
        /// </summary>
        [global::ProtoBuf.ProtoMember(8, Name=@"last_trading_date", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        public long LastTradingDate
        {
            get => __pbn__LastTradingDate ?? default(long);
            set => __pbn__LastTradingDate = value;
        }

        public bool ShouldSerializeLastTradingDate() => __pbn__LastTradingDate != null;

        public void ResetLastTradingDate() => __pbn__LastTradingDate = null;

        [global::ProtoBuf.ProtoMember(9, Name=@"maturity_month_year")]
        [global::System.ComponentModel.DefaultValue("")]
        public string MaturityMonthYear
        {
            get => __pbn__MaturityMonthYear ?? "";
            set => __pbn__MaturityMonthYear = value;
        }

        public bool ShouldSerializeMaturityMonthYear() => __pbn__MaturityMonthYear != null;

        public void ResetMaturityMonthYear() => __pbn__MaturityMonthYear = null;

        [global::ProtoBuf.ProtoMember(10, Name=@"instrument_group_name")]
        [global::System.ComponentModel.DefaultValue("")]
        public string InstrumentGroupName
        {
            get => __pbn__InstrumentGroupName ?? "";
            set => __pbn__InstrumentGroupName = value;
        }

        public bool ShouldSerializeInstrumentGroupName() => __pbn__InstrumentGroupName != null;

        public void ResetInstrumentGroupName() => __pbn__InstrumentGroupName = null;

        /// <summary>
        /// Reserved1 is an optional bool in field 5. It follows the same nullable-backing pattern,
        /// and its unset value reads as false.
        /// </summary>
        [global::ProtoBuf.ProtoMember(5, Name=@"reserved1")]
        public bool Reserved1
        {
            get => __pbn__Reserved1 ?? default(bool);
            set => __pbn__Reserved1 = value;
        }

        public bool ShouldSerializeReserved1() => __pbn__Reserved1 != null;

        public void ResetReserved1() => __pbn__Reserved1 = null;

        private global::ProtoBuf.IExtension __pbn__extensionData;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        private string __pbn__CfiCode;

        private bool? __pbn__Deleted;

        private long? __pbn__LastTradingDate;

        private string __pbn__MaturityMonthYear;

        private string __pbn__InstrumentGroupName;

        private bool? __pbn__Reserved1;
    }

    /// <summary>Indicates a symbol was resolved successfully.</summary>
    [global::ProtoBuf.ProtoContract]
    public class SymbolResolutionReport : global::ProtoBuf.IExtensible
    {
        /// <summary>Holds the ContractMetadata.</summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"contract_metadata")]
        public ContractMetadata ContractMetadata { get; set; }

        /// <summary>Holds whether the symbol has been deleted.</summary>
        [global::ProtoBuf.ProtoMember(2, Name=@"deleted")]
        public bool Deleted
        {
            // False when unset. Setting it explicitly to false still makes ShouldSerializeDeleted
            // true, so field 2 is written.
            get => __pbn__Deleted ?? default(bool);
            set => __pbn__Deleted = value;
        }

        public bool ShouldSerializeDeleted() => __pbn__Deleted != null;

        public void ResetDeleted() => __pbn__Deleted = null;

        private global::ProtoBuf.IExtension __pbn__extensionData;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

        private bool? __pbn__Deleted;
    }

    /// <summary>
    /// Carries one required string in field 1 with the symbol text; no optional state is tracked
    /// for it.
    /// </summary>
    [global::ProtoBuf.ProtoContract]
    public class SymbolResolutionRequest : global::ProtoBuf.IExtensible
    {
        /// <summary>Holds a symbol name.</summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"symbol")]
        public string Symbol { get; set; }

        private global::ProtoBuf.IExtension __pbn__extensionData;
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
    }

    /// <summary>
    /// All three fields are required and always written. TickSize and TickValue use the fixed
    /// eight-byte double encoding, whatever their values.
    /// </summary>
    [global::ProtoBuf.ProtoContract]
    public class TickSizeByDateTillExpiration : global::ProtoBuf.IExtensible
    {
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"id")]
        public uint Id { get; set; }

        [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"tick_size")]
        public double TickSize { get; set; }

        [global::ProtoBuf.ProtoMember(3, IsRequired = true, Name=@"tick_value")]
        public double TickValue { get; set; }

        private global::ProtoBuf.IExtension __pbn__extensionData;

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
    }
}
