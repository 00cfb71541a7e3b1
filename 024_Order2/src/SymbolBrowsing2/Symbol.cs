/*
 * Carries one symbol of a browsable tree for protobuf-net serialization. Id, Name and Description
 * are required tags written on every serialize. Optional scalars keep presence in nullable backing
 * fields with ShouldSerialize/Reset pairs. The nested ProductMetadata, SecurityMetadata,
 * OptionMaturityMetadata and ContractMetadata messages are plain references, null when absent.
 * Tags, not declaration order, identify fields on the wire, so tag numbers must not be reused or
 * changed.
 */
using BRARIVIA.Attributes;
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace SymbolBrowsing2 {
	[ProtoBuf.ProtoContract()]
	public class Symbol : ProtoBuf.IExtensible {
		private ProtoBuf.IExtension __pbn__extensionData;
		private string _id;
		private string _name;
		private string _description;
		private string _cfiCode;
		private readonly System.Collections.Generic.List<string> _categoryIds = new System.Collections.Generic.List<string>();
		private bool? _hasChildSymbols;
		private bool? _deleted;
		private long? _lastTradingDate;
		private string _maturityMonthYear;
		private string _instrumentGroupName;
		private string _parentSymbolId;
		private string _sourceSymbolId;
		private uint? _rank;
		private ProductMetadata _productMetadata;
		private SecurityMetadata _securityMetadata;
		private Metadata2.OptionMaturityMetadata _optionMaturityMetadata;
		private Metadata2.ContractMetadata _contractMetadata;
		/// <summary>
		/// Keeps tags this class does not declare, so they can be carried through a
		/// read-modify-write cycle.
		/// </summary>
		ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

		/// <summary>
		/// Required with no null fallback: the getter returns null until assigned, unlike the
		/// optional strings that yield "".
		/// </summary>
		[ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"id")]
		public string Id {
			get => _id;
			set => _id = value;
		}

		[ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"name")]
		public string Name {
			get => _name;
			set => _name = value;
		}

		[ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"description")]
		public string Description {
			get => _description;
			set => _description = value;
		}

		[ProtoBuf.ProtoMember(4, Name = @"cfi_code")]
		[DefaultValue("")]
		[Obsolete]
		public string CfiCode {
			// Returns "" when unset; presence is checked with ShouldSerializeCfiCode.
			get => _cfiCode ?? "";
			set => _cfiCode = value;
		}

		public bool ShouldSerializeCfiCode() => _cfiCode != null;

		public void ResetCfiCode() => _cfiCode = null;

		[ProtoBuf.ProtoMember(5, Name = @"has_child_symbols")]
		public bool HasChildSymbols {
			// False both when unset and when explicitly false; ShouldSerializeHasChildSymbols
			// separates the two.
			get => _hasChildSymbols.GetValueOrDefault();
			set => _hasChildSymbols = value;
		}

		public bool ShouldSerializeHasChildSymbols() => _hasChildSymbols != null;

		public void ResetHasChildSymbols() => _hasChildSymbols = null;

		[ProtoBuf.ProtoMember(7, Name = @"deleted")]
		public bool Deleted {
			// Same presence pattern as HasChildSymbols, under tag 7.
			get => _deleted.GetValueOrDefault();
			set => _deleted = value;
		}

		public bool ShouldSerializeDeleted() => _deleted != null;

		public void ResetDeleted() => _deleted = null;

		/// <summary>
		/// ZigZag maps signed values to unsigned before varint encoding, so -1 becomes 1 and 1
		/// becomes 2, keeping small negative values short.
		/// </summary>
		[ProtoBuf.ProtoMember(8, Name = @"last_trading_date", DataFormat = ProtoBuf.DataFormat.ZigZag)]
		[Obsolete]
		public long LastTradingDate {
			get => _lastTradingDate.GetValueOrDefault();
			set => _lastTradingDate = value;
		}

		public bool ShouldSerializeLastTradingDate() => _lastTradingDate != null;

		public void ResetLastTradingDate() => _lastTradingDate = null;

		[ProtoBuf.ProtoMember(9, Name = @"maturity_month_year")]
		[DefaultValue("")]
		[Obsolete]
		public string MaturityMonthYear {
			get => _maturityMonthYear ?? "";
			set => _maturityMonthYear = value;
		}

		public bool ShouldSerializeMaturityMonthYear() => _maturityMonthYear != null;

		public void ResetMaturityMonthYear() => _maturityMonthYear = null;

		[ProtoBuf.ProtoMember(10, Name = @"instrument_group_name")]
		[DefaultValue("")]
		[Obsolete]
		public string InstrumentGroupName {
			get => _instrumentGroupName ?? "";
			set => _instrumentGroupName = value;
		}

		public bool ShouldSerializeInstrumentGroupName() => _instrumentGroupName != null;

		public void ResetInstrumentGroupName() => _instrumentGroupName = null;

		[ProtoBuf.ProtoMember(11, Name = @"parent_symbol_id")]
		[DefaultValue("")]
		public string ParentSymbolId {
			get => _parentSymbolId ?? "";
			set => _parentSymbolId = value;
		}

		public bool ShouldSerializeParentSymbolId() => _parentSymbolId != null;

		public void ResetParentSymbolId() => _parentSymbolId = null;

		/// <summary>
		/// Repeated string field; the list always exists and each deserialized entry is appended.
		/// </summary>
		[ProtoBuf.ProtoMember(12, Name = @"category_ids")]
		public System.Collections.Generic.List<string> CategoryIds => _categoryIds;

		[ProtoBuf.ProtoMember(13, Name = @"source_symbol_id")]
		[DefaultValue("")]
		[Obsolete]
		public string SourceSymbolId {
			get => _sourceSymbolId ?? "";
			set => _sourceSymbolId = value;
		}

		public bool ShouldSerializeSourceSymbolId() => _sourceSymbolId != null;

		public void ResetSourceSymbolId() => _sourceSymbolId = null;

		/// <summary>
		/// Declared before tags 14 to 16 yet uses tag 17; the member's place in the class has no
		/// effect on its wire identity.
		/// </summary>
		[ProtoBuf.ProtoMember(17, Name = @"rank")]
		public uint Rank {
			// An unset rank reads as 0.
			get => _rank.GetValueOrDefault();
			set => _rank = value;
		}

		public bool ShouldSerializeRank() => _rank != null;

		public void ResetRank() => _rank = null;

		/// <summary>
		/// Nested message; null means the field is absent and nothing is written for tag 14.
		/// </summary>
		[ProtoBuf.ProtoMember(14, Name = @"product_metadata")]
		public ProductMetadata ProductMetadata {
			get => _productMetadata;
			set => _productMetadata = value;
		}

		[ProtoBuf.ProtoMember(15, Name = @"security_metadata")]
		public SecurityMetadata SecurityMetadata {
			get => _securityMetadata;
			set => _securityMetadata = value;
		}

		[ProtoBuf.ProtoMember(16, Name = @"option_maturity_metadata")]
		public Metadata2.OptionMaturityMetadata OptionMaturityMetadata {
			get => _optionMaturityMetadata;
			set => _optionMaturityMetadata = value;
		}

		/// <summary>
		/// Uses tag 6 even though it is declared last, so reordering members here does not change
		/// the format.
		/// </summary>
		[ProtoBuf.ProtoMember(6, Name = @"contract_metadata")]
		public Metadata2.ContractMetadata ContractMetadata {
			get => _contractMetadata;
			set => _contractMetadata = value;
		}
	}
}
