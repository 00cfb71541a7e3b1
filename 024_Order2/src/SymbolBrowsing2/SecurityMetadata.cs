/*
 * Describes one security in a form protobuf-net can read and write, keyed by field tag numbers.
 * Optional scalars live in nullable or nullable-reference backing fields, and null means the field
 * was never set. Each getter turns null into "" or the type's default, while the matching
 * ShouldSerialize method lets protobuf-net write only fields that were actually assigned. Reset
 * clears a field back to "not present". Repeated fields are lists created with the object.
 */
using BRARIVIA.Attributes;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace SymbolBrowsing2 {
	[ProtoBuf.ProtoContract()]
	public class SecurityMetadata : ProtoBuf.IExtensible {
		/// <summary>
		/// Holds fields read from the wire that have no member here; GetExtensionObject creates it
		/// only when createIfMissing is true.
		/// </summary>
		private ProtoBuf.IExtension __pbn__extensionData;
		/// <summary>
		/// Null here means absent; assigning "" still counts as present and gets serialized.
		/// </summary>
		private string _securityId;
		private string _cfiCode;
		private string _currency;
		private double? _tickSize;
		private double? _tickValue;
		private uint? _periodType;
		private uint? _periodValue;
		private Cqg.Decimal _contractSizeInUnits;
		private Shared1.Text _contractSizeUnit;
		/// <summary>
		/// Readonly and created up front, so the property is never null and deserialized items are
		/// appended to this instance.
		/// </summary>
		private readonly System.Collections.Generic.List<MetadataAdmin2.ContributorParameters> _contributorParameters = new System.Collections.Generic.List<MetadataAdmin2.ContributorParameters>();
		private string _symbolId;
		private string _sourceInstrumentGroupName;
		private readonly System.Collections.Generic.List<ProcessingMetadata> _processingMetadatas = new System.Collections.Generic.List<ProcessingMetadata>();
		ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

		[ProtoBuf.ProtoMember(1, Name = @"security_id")]
		[DefaultValue("")]
		public string SecurityId {
			// A caller cannot tell unset from empty through the getter; ShouldSerializeSecurityId
			// is the only presence check.
			get => _securityId ?? "";
			set => _securityId = value;
		}

		/// <summary>
		/// protobuf-net calls this by naming convention to decide whether to emit tag 1.
		/// </summary>
		public bool ShouldSerializeSecurityId() => _securityId != null;

		/// <summary>
		/// After this the getter returns "" and tag 1 is no longer written.
		/// </summary>
		public void ResetSecurityId() => _securityId = null;

		[ProtoBuf.ProtoMember(2, Name = @"cfi_code")]
		[DefaultValue("")]
		public string CfiCode {
			get => _cfiCode ?? "";
			set => _cfiCode = value;
		}

		public bool ShouldSerializeCfiCode() => _cfiCode != null;

		public void ResetCfiCode() => _cfiCode = null;

		[ProtoBuf.ProtoMember(3, Name = @"currency")]
		[DefaultValue("")]
		[Obsolete]
		public string Currency {
			get => _currency ?? "";
			set => _currency = value;
		}

		public bool ShouldSerializeCurrency() => _currency != null;

		public void ResetCurrency() => _currency = null;

		[ProtoBuf.ProtoMember(4, Name = @"tick_size")]
		[Obsolete]
		public double TickSize {
			// Returns 0.0 when unset, so an explicit 0.0 is only distinguishable via
			// ShouldSerializeTickSize.
			get => _tickSize.GetValueOrDefault();
			set => _tickSize = value;
		}

		public bool ShouldSerializeTickSize() => _tickSize != null;

		public void ResetTickSize() => _tickSize = null;

		[ProtoBuf.ProtoMember(5, Name = @"tick_value")]
		[Obsolete]
		public double TickValue {
			get => _tickValue.GetValueOrDefault();
			set => _tickValue = value;
		}

		public bool ShouldSerializeTickValue() => _tickValue != null;

		public void ResetTickValue() => _tickValue = null;

		[ProtoBuf.ProtoMember(6, Name = @"period_type")]
		[Obsolete]
		public uint PeriodType {
			get => _periodType.GetValueOrDefault();
			set => _periodType = value;
		}

		public bool ShouldSerializePeriodType() => _periodType != null;

		public void ResetPeriodType() => _periodType = null;

		[ProtoBuf.ProtoMember(7, Name = @"period_value")]
		[Obsolete]
		public uint PeriodValue {
			get => _periodValue.GetValueOrDefault();
			set => _periodValue = value;
		}

		public bool ShouldSerializePeriodValue() => _periodValue != null;

		public void ResetPeriodValue() => _periodValue = null;

		/// <summary>
		/// No ShouldSerialize or Reset pair exists for tags 8 and 9, so their presence follows the
		/// stored value itself.
		/// </summary>
		[ProtoBuf.ProtoMember(8, Name = @"contract_size_in_units")]
		[Obsolete]
		public Cqg.Decimal ContractSizeInUnits {
			get => _contractSizeInUnits;
			set => _contractSizeInUnits = value;
		}

		[ProtoBuf.ProtoMember(9, Name = @"contract_size_unit")]
		[Obsolete]
		public Shared1.Text ContractSizeUnit {
			get => _contractSizeUnit;
			set => _contractSizeUnit = value;
		}

		/// <summary>
		/// Get-only; callers add to or clear the list rather than replacing it.
		/// </summary>
		[ProtoBuf.ProtoMember(10, Name = @"contributor_parameters")]
		public System.Collections.Generic.List<MetadataAdmin2.ContributorParameters> ContributorParameters => _contributorParameters;

		[ProtoBuf.ProtoMember(11, Name = @"symbol_id")]
		[DefaultValue("")]
		public string SymbolId {
			get => _symbolId ?? "";
			set => _symbolId = value;
		}

		public bool ShouldSerializeSymbolId() => _symbolId != null;

		public void ResetSymbolId() => _symbolId = null;

		[ProtoBuf.ProtoMember(12, Name = @"source_instrument_group_name")]
		[DefaultValue("")]
		public string SourceInstrumentGroupName {
			get => _sourceInstrumentGroupName ?? "";
			set => _sourceInstrumentGroupName = value;
		}

		public bool ShouldSerializeSourceInstrumentGroupName() => _sourceInstrumentGroupName != null;

		public void ResetSourceInstrumentGroupName() => _sourceInstrumentGroupName = null;

		/// <summary>
		/// Same pattern as ContributorParameters, under tag 13.
		/// </summary>
		[ProtoBuf.ProtoMember(13, Name = @"processing_metadata")]
		public System.Collections.Generic.List<ProcessingMetadata> ProcessingMetadatas => _processingMetadatas;
	}
}
