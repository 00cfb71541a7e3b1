/*
 * Declares protobuf-net contracts for instrument processing and product metadata and for a product
 * search exchange. That exchange is a request with a search term, category ids and a flag, and a
 * report holding a list of Symbol entries. Optional strings and scalars use nullable backing
 * fields: getters substitute "" or 0, ShouldSerialize* methods report an explicit assignment so
 * protobuf-net writes only those, and Reset* methods return a field to unset. Each class keeps
 * unknown incoming fields in its own extension object, so they are carried through a read and
 * rewrite.
 */
namespace SymbolBrowsing2 { // Namespace: SymbolBrowsing2

	[global::ProtoBuf.ProtoContractAttribute()]
	public class ProcessingMetadata : global::ProtoBuf.IExtensible
	{
		/// <summary>
		/// Created only when GetExtensionObject is called with createIfMissing true; stays null for
		/// data that uses only the declared tags.
		/// </summary>
		private global::ProtoBuf.IExtension extensionObject;

		/// <summary>
		/// Example: a fresh instance reads Currency as "" and ShouldSerializeCurrency is false;
		/// after Currency = "" the getter gives the same result but the check turns true and tag 1
		/// is written.
		/// </summary>
		private string _currency = default;
		private double? _tick_size = default;
		private double? _tick_value = default;
		/// <summary>
		/// These two fields have no nullable wrapper and no ShouldSerialize/Reset pair; they start
		/// at their type default and keep whatever was last assigned.
		/// </summary>
		private Cqg.Decimal _contract_size_in_units = default;
		private Shared1.Text _contract_size_unit = default;
		private string _currency_rate_instrument_group_name = default;
		private string _currency_hedge_instrument_group_name = default;

		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		// Properties

		[global::ProtoBuf.ProtoMemberAttribute(1, Name = "currency")]
		[global::System.ComponentModel.DefaultValue("")]
		public string Currency
		{
			get { return _currency ?? string.Empty; }
			set { _currency = value; }
		}
		public bool ShouldSerializeCurrency()
		{
			return _currency != null;
		}
		public void ResetCurrency()
		{
			_currency = default(string);
		}

		[global::ProtoBuf.ProtoMemberAttribute(2, Name = "tick_size")]
		public double TickSize
		{
			// Returns 0.0 both when unset and when set to 0.0; ShouldSerializeTickSize is the only
			// way to tell the two apart.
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

		[global::ProtoBuf.ProtoMemberAttribute(3, Name = "tick_value")]
		public double TickValue
		{
			get { return _tick_value ?? default(double); }
			set { _tick_value = value; }
		}
		public bool ShouldSerializeTickValue()
		{
			return _tick_value != null;
		}
		public void ResetTickValue()
		{
			_tick_value = default(double?);
		}

		[global::ProtoBuf.ProtoMemberAttribute(4, Name = "contract_size_in_units")]
		public Cqg.Decimal ContractSizeInUnits
		{
			get { return _contract_size_in_units; }
			set { _contract_size_in_units = value; }
		}

		[global::ProtoBuf.ProtoMemberAttribute(5, Name = "contract_size_unit")]
		public Shared1.Text ContractSizeUnit
		{
			get { return _contract_size_unit; }
			set { _contract_size_unit = value; }
		}

		[global::ProtoBuf.ProtoMemberAttribute(6, Name = "currency_rate_instrument_group_name")]
		[global::System.ComponentModel.DefaultValue("")]
		public string CurrencyRateInstrumentGroupName
		{
			get { return _currency_rate_instrument_group_name ?? string.Empty; }
			// Assigning null here has the same effect as ResetCurrencyRateInstrumentGroupName: the
			// field becomes unset, reads "" and is not written.
			set { _currency_rate_instrument_group_name = value; }
		}
		public bool ShouldSerializeCurrencyRateInstrumentGroupName()
		{
			return _currency_rate_instrument_group_name != null;
		}
		public void ResetCurrencyRateInstrumentGroupName()
		{
			_currency_rate_instrument_group_name = default(string);
		}

		[global::ProtoBuf.ProtoMemberAttribute(7, Name = "currency_hedge_instrument_group_name")]
		[global::System.ComponentModel.DefaultValue("")]
		public string CurrencyHedgeInstrumentGroupName
		{
			get { return _currency_hedge_instrument_group_name ?? string.Empty; }
			set { _currency_hedge_instrument_group_name = value; }
		}
		public bool ShouldSerializeCurrencyHedgeInstrumentGroupName()
		{
			return _currency_hedge_instrument_group_name != null;
		}
		public void ResetCurrencyHedgeInstrumentGroupName()
		{
			_currency_hedge_instrument_group_name = default(string);
		}

	}

	/// <summary>
	/// Wraps one optional string id; an unset id reads as "", the same as an empty one.
	/// </summary>
	[global::ProtoBuf.ProtoContractAttribute()]
	public class ProductMetadata : global::ProtoBuf.IExtensible
	{
		private global::ProtoBuf.IExtension extensionObject;

		private string _product_id = default;

		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		// Properties

		[global::ProtoBuf.ProtoMemberAttribute(1, Name = "product_id")]
		[global::System.ComponentModel.DefaultValue("")]
		public string ProductId
		{
			get { return _product_id ?? string.Empty; }
			set { _product_id = value; }
		}
		public bool ShouldSerializeProductId()
		{
			return _product_id != null;
		}
		public void ResetProductId()
		{
			_product_id = default(string);
		}

	}

	[global::ProtoBuf.ProtoContractAttribute()]
	public class ProductSearchReport : global::ProtoBuf.IExtensible
	{
		private global::ProtoBuf.IExtension extensionObject;

		/// <summary>
		/// Readonly list created with the instance; the Symbols getter hands out this same list, so
		/// it is never null and is filled in place.
		/// </summary>
		private readonly global::System.Collections.Generic.List<Symbol> _symbols = new System.Collections.Generic.List<Symbol>();

		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		// Properties

		[global::ProtoBuf.ProtoMemberAttribute(1, Name = "symbols")]
		public global::System.Collections.Generic.List<Symbol> Symbols
		{
			get { return _symbols; }
		}

	}

	[global::ProtoBuf.ProtoContractAttribute()]
	public class ProductSearchRequest : global::ProtoBuf.IExtensible
	{
		private global::ProtoBuf.IExtension extensionObject;

		private string _search_term = default;
		/// <summary>
		/// Repeated field: each entry is written as its own tag 2 value, and an empty list writes
		/// nothing for this tag.
		/// </summary>
		private readonly global::System.Collections.Generic.List<string> _category_ids = new global::System.Collections.Generic.List<string>();
		/// <summary>
		/// Null, not false, means absent; ResetReserved1 restores that absent state.
		/// </summary>
		private bool? _reserved1 = default;

		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		// Properties

		[global::ProtoBuf.ProtoMemberAttribute(1, Name = "search_term")]
		[global::System.ComponentModel.DefaultValue("")]
		public string SearchTerm
		{
			get { return _search_term ?? string.Empty; }
			set { _search_term = value; }
		}
		public bool ShouldSerializeSearchTerm()
		{
			return _search_term != null;
		}
		public void ResetSearchTerm()
		{
			_search_term = default(string);
		}

		[global::ProtoBuf.ProtoMemberAttribute(2, Name = "category_ids")]
		public global::System.Collections.Generic.List<string> CategoryIds
		{
			get { return _category_ids; }
		}

		[global::ProtoBuf.ProtoMemberAttribute(3, Name = "reserved1")]
		public bool Reserved1
		{
			get { return _reserved1 ?? default(bool); }
			set { _reserved1 = value; }
		}
		public bool ShouldSerializeReserved1()
		{
			return _reserved1 != null;
		}
		public void ResetReserved1()
		{
			_reserved1 = default(bool?);
		}

	}
}
