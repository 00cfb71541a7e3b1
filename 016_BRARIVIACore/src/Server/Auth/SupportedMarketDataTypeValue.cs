/*
 * Defines a protobuf-net message pairing an instrument type with include and exclude lists of
 * exchanges, contracts and instruments, plus an optional market data type. Field 1 is required and
 * always written. The six string lists are repeated fields, and an empty list writes no entries.
 * MarketDataType keeps a nullable backing field, so the message can tell "never set" apart from
 * "set to None". Fields the contract does not know about go into the extension object, so they
 * survive a read-then-write.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using ProtoBuf;
namespace BRARIVIA.Core.Server.Auth
{
    [ProtoContract(Name = "SupportedMarketDataTypeValue")]
    [Serializable]
    public class SupportedMarketDataTypeValue : ProtoBuf.IExtensible
    {
        /// <summary>
        /// Each value from Prints up is a distinct power of two, so each occupies a single bit.
        /// None is 0, which is also what an unset or defaulted field reads as.
        /// </summary>
        [ProtoContract(Name = @"MarketDataTypes")]
        public enum MarketDataTypes
        {
            [ProtoEnum(Name = @"None", Value = 0)]
            None = 0,
            
            [ProtoEnum(Name = @"Prints", Value = 1)]
            Prints = 1,
            
            [ProtoEnum(Name = @"Best", Value = 2)]
            Best = 2,
            
            [ProtoEnum(Name = @"Quotes", Value = 4)]
            Quotes = 4,
            
            [ProtoEnum(Name = @"Level2", Value = 8)]
            Level2 = 8,
            
            [ProtoEnum(Name = @"LastTrade", Value = 16)]
            LastTrade = 16,
            
            [ProtoEnum(Name = @"BigTrades", Value = 32)]
            BigTrades = 32,
            
            [ProtoEnum(Name = @"VolumeCandles", Value = 64)]
            VolumeCandles = 64,
            
            [ProtoEnum(Name = @"AllPrices", Value = 128)]
            AllPrices = 128,
        }
        
        private InstrumentResponse.InstrumentTypes _InstrumentType;
        private readonly System.Collections.Generic.List<string> _Exchanges = new System.Collections.Generic.List<string>();
        private readonly System.Collections.Generic.List<string> _Contracts = new System.Collections.Generic.List<string>();
        private readonly System.Collections.Generic.List<string> _ExcludeExchanges = new System.Collections.Generic.List<string>();
        private readonly System.Collections.Generic.List<string> _ExcludeContracts = new System.Collections.Generic.List<string>();
        private readonly System.Collections.Generic.List<string> _Instruments = new System.Collections.Generic.List<string>();
        private readonly System.Collections.Generic.List<string> _ExcludeInstruments = new System.Collections.Generic.List<string>();
        private SupportedMarketDataTypeValue.MarketDataTypes? _MarketDataType;
        private IExtension extensionObject;
        
        /// <summary>
        /// Marked required, so protobuf-net writes this field even when it holds the enum's zero
        /// value.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"InstrumentType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public InstrumentResponse.InstrumentTypes InstrumentType
        {
            get => _InstrumentType;
            set => _InstrumentType = value;
        }

        /// <summary>
        /// The six list properties are get-only over readonly fields. Deserialization therefore
        /// adds items to the list already on the instance instead of replacing it, and callers fill
        /// them with Add rather than by assigning a new list.
        /// </summary>
        [global::ProtoBuf.ProtoMember(2, Name = @"Exchanges", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public List<string> Exchanges => _Exchanges;

        [global::ProtoBuf.ProtoMember(3, Name = @"Contracts", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public List<string> Contracts => _Contracts;

        [global::ProtoBuf.ProtoMember(4, Name = @"ExcludeExchanges", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public List<string> ExcludeExchanges => _ExcludeExchanges;

        [global::ProtoBuf.ProtoMember(5, Name = @"ExcludeContracts", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public List<string> ExcludeContracts => _ExcludeContracts;

        [global::ProtoBuf.ProtoMember(6, Name = @"Instruments", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public List<string> Instruments => _Instruments;

        [global::ProtoBuf.ProtoMember(7, Name = @"ExcludeInstruments", DataFormat = global::ProtoBuf.DataFormat.Default)]
        public List<string> ExcludeInstruments => _ExcludeInstruments;

        /// <summary>
        /// Marked optional; whether it is written depends on ShouldSerializeMarketDataType, not on
        /// whether the value is zero.
        /// </summary>
        [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"MarketDataType", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
        public SupportedMarketDataTypeValue.MarketDataTypes MarketDataType
        {
            // Reads as None when nothing was set. Use MarketDataTypeSpecified to distinguish
            // "unset" from "explicitly None".
            get => _MarketDataType ?? default;
            // Any assignment, even None, makes the field specified.
            set => _MarketDataType = value;
        }

        /// <summary>
        ///     Gets or sets a value indicating whether this instance has value.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public bool MarketDataTypeSpecified
        {
            get => _MarketDataType != null;
            set
            {
                // Acts only when the request changes the state. For example, setting true while
                // unset stores the current getter value (None), and setting false while set clears
                // it to null. Repeating the current state does nothing.
                if(value == (_MarketDataType == null))
                    _MarketDataType = value ? MarketDataType : (SupportedMarketDataTypeValue.MarketDataTypes? )null;
            }
        }

        /// <summary>
        /// protobuf-net calls ShouldSerializeX to decide whether to write the member, so an unset
        /// MarketDataType is left out of the output.
        /// </summary>
        private bool ShouldSerializeMarketDataType() => MarketDataTypeSpecified;
        private void ResetMarketDataType() => MarketDataTypeSpecified = false;

        /// <summary>
        /// Created lazily when createIfMissing is true. It holds fields read from the wire that
        /// have no matching member here.
        /// </summary>
        IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
}
