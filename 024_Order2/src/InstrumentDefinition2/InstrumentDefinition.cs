/*
 * Defines a protobuf-net message that describes an instrument by its attributes, every one of them
 * optional: underlying symbol, numeric type codes, maturity, exchange type string, settlement,
 * strike, exercise style and pricing convention. Each scalar keeps a nullable backing field paired
 * with ShouldSerialize and Reset methods. As a result an unset field is not written and reads as 0
 * or the empty string, while an explicitly set 0 is written. The maturity is instead exposed as a
 * nullable DateTime and encoded in the well-known Timestamp form.
 */
using global::System;
using global::System.Collections.Generic;
using global::ProtoBuf;

namespace InstrumentDefinition2
{
    [global::ProtoBuf.ProtoContract()]
    public class InstrumentDefinition : global::ProtoBuf.IExtensible
    {
        private global::ProtoBuf.IExtension extensionObject;
        /// <summary>
        /// Preserves fields this class does not declare, so they round-trip.
        /// </summary>
        global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        }

        private string _underlying_contract_symbol;
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name=@"underlying_contract_symbol")]
        [global::System.ComponentModel.DefaultValue("")]
        public string UnderlyingContractSymbol
        {
            // Returns the empty string when unset, so callers need no null check;
            // ShouldSerializeUnderlyingContractSymbol still separates unset from an explicit empty
            // string.
            get { return _underlying_contract_symbol ?? string.Empty; }
            set { _underlying_contract_symbol = value; }
        }
        public bool ShouldSerializeUnderlyingContractSymbol() => _underlying_contract_symbol != null;
        public void ResetUnderlyingContractSymbol() => _underlying_contract_symbol = null;
        
        private uint? _cqg_instrument_type;
        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"cqg_instrument_type")]
        public uint CqgInstrumentType
        {
            // Held as a raw uint code; an unset value reads as 0, which only the matching
            // ShouldSerialize method distinguishes from an explicit 0.
            get { return _cqg_instrument_type ?? default(uint); }
            set { _cqg_instrument_type = value; }
        }
        public bool ShouldSerializeCqgInstrumentType() => _cqg_instrument_type != null;
        public void ResetCqgInstrumentType() => _cqg_instrument_type = default;
        private DateTime? _maturity_timestamp;
        /// <summary>
        /// WellKnown makes protobuf-net write this as a google.protobuf.Timestamp (seconds and
        /// nanos) instead of its own DateTime layout; a null value is left off the wire, so no
        /// ShouldSerialize pair is needed.
        /// </summary>
        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"maturity_timestamp", DataFormat = global::ProtoBuf.DataFormat.WellKnown)]
        public DateTime? MaturityTimestamp
        {
            get { return _maturity_timestamp; }
            set { _maturity_timestamp = value; }
        }
        private string _exchange_instrument_type;
        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name=@"exchange_instrument_type")]
        [global::System.ComponentModel.DefaultValue("")]
        public string ExchangeInstrumentType
        {
            get { return _exchange_instrument_type ?? string.Empty; }
            set { _exchange_instrument_type = value; }
        }
        public bool ShouldSerializeExchangeInstrumentType() => _exchange_instrument_type != null;
        public void ResetExchangeInstrumentType() => _exchange_instrument_type = null;
        
        private uint? _settlement_method;
        [global::ProtoBuf.ProtoMember(5, IsRequired = false, Name=@"settlement_method")]
        public uint SettlementMethod
        {
            get { return _settlement_method ?? default(uint); }
            set { _settlement_method = value; }
        }
        public bool ShouldSerializeSettlementMethod() => _settlement_method != null;
        public void ResetSettlementMethod() => _settlement_method = default;
        
        private double? _strike;
        [global::ProtoBuf.ProtoMember(6, IsRequired = false, Name=@"strike")]
        public double Strike
        {
            // An unset strike reads as 0.0; check ShouldSerializeStrike before treating 0 as a
            // real strike.
            get { return _strike ?? default(double); }
            set { _strike = value; }
        }
        public bool ShouldSerializeStrike() => _strike != null;
        /// <summary>
        /// The default for double? is null, so this clears the field instead of storing 0.0; the
        /// other Reset methods on nullable fields behave the same way.
        /// </summary>
        public void ResetStrike() => _strike = default;
        
        private uint? _exercise_style;
        [global::ProtoBuf.ProtoMember(7, IsRequired = false, Name=@"exercise_style")]
        public uint ExerciseStyle
        {
            get { return _exercise_style ?? default(uint); }
            set { _exercise_style = value; }
        }
        public bool ShouldSerializeExerciseStyle() => _exercise_style != null;
        public void ResetExerciseStyle() => _exercise_style = default;
        
        private uint? _pricing_convention;
        [global::ProtoBuf.ProtoMember(8, IsRequired = false, Name=@"pricing_convention")]
        public uint PricingConvention
        {
            get { return _pricing_convention ?? default(uint); }
            set { _pricing_convention = value; }
        }
        public bool ShouldSerializePricingConvention() => _pricing_convention != null;
        public void ResetPricingConvention() => _pricing_convention = default;
    }
}
