using ProtoBuf;
using System.Collections.Generic;

namespace TradingAccount2
{
	/// <summary>
	/// This message returns currency to master currency rate by brokerage.
	/// </summary>
	[ProtoContract]
	public class BrokerageCurrencyRates : IExtensible
	{
		/// <summary>
		/// Holds fields read from the wire that this contract has no member for, so a message that
		/// is deserialized and then serialized again keeps tags it does not know.
		/// </summary>
		private IExtension extensionObject;

		private uint _brokerage_id;

		private string _master_currency;

		/// <summary>
		/// Carried as a ZigZag varint, as tag 3 declares; changing the DataFormat would change the
		/// bytes sent and break decoding by the other side.
		/// </summary>
		private long _statement_date;

		/// <summary>
		/// Readonly and created up front, so CurrencyRates is never null; with no rates the list is
		/// simply empty and nothing is written for tag 4.
		/// </summary>
		private readonly List<CurrencyRate> _currency_rates = new List<CurrencyRate>();

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary>
		/// Brokerage id.
		/// </summary>
		[ProtoMember(1, Name = "brokerage_id", IsRequired = true)]
		public uint BrokerageId
		{
			get
			{
				return _brokerage_id;
			}
			set
			{
				_brokerage_id = value;
			}
		}

		/// <summary>
		/// Three letter master currency ID.
		/// </summary>
		[ProtoMember(2, Name = "master_currency", IsRequired = true)]
		public string MasterCurrency
		{
			get
			{
				return _master_currency;
			}
			set
			{
				_master_currency = value;
			}
		}

		/// <summary>
		/// Statement date.
		/// </summary>
		[ProtoMember(3, Name = "statement_date", DataFormat = DataFormat.ZigZag, IsRequired = true)]
		public long StatementDate
		{
			get
			{
				return _statement_date;
			}
			set
			{
				_statement_date = value;
			}
		}

		/// <summary>
		/// Currency rates.
		/// </summary>
		[ProtoMember(4, Name = "currency_rates")]
		public List<CurrencyRate> CurrencyRates => _currency_rates;
	}

	/// <summary>
	/// This message defines currency rate.
	/// </summary>
	[ProtoContract]
	public class CurrencyRate : IExtensible
	{
		private IExtension extensionObject;

		private string _currency;

		private double _rate;

		/// <summary>
		/// Nullable so an unset precision can be told apart from an explicit zero; the getter still
		/// returns 0 in both cases.
		/// </summary>
		private uint? _decimal_places;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary>
		/// Three letter currency identifier.
		/// </summary>
		[ProtoMember(2, Name = "currency", IsRequired = true)]
		public string Currency
		{
			get
			{
				return _currency;
			}
			set
			{
				_currency = value;
			}
		}

		/// <summary>
		/// Rate to master currency.
		/// </summary>
		[ProtoMember(3, Name = "rate", IsRequired = true)]
		public double Rate
		{
			get
			{
				return _rate;
			}
			set
			{
				_rate = value;
			}
		}

		/// <summary>
		/// Decimal precision.
		/// </summary>
		[ProtoMember(4, Name = "decimal_places", IsRequired = false)]
		public uint DecimalPlaces
		{
			get
			{
				// Reads 0 when the field was never set, so check ShouldSerializeDecimalPlaces
				// before treating 0 as a real precision.
				return _decimal_places.GetValueOrDefault();
			}
			set
			{
				_decimal_places = value;
			}
		}

		/// <summary>
		/// Gets whether the "DecimalPlaces" field is set
		/// </summary>
		public bool ShouldSerializeDecimalPlaces()
		{
			// protobuf-net calls this by naming convention to decide whether to write tag 4;
			// renaming either member stops it being found.
			return _decimal_places.HasValue;
		}

		/// <summary>
		/// Resets the "DecimalPlaces" field
		/// </summary>
		public void ResetDecimalPlaces()
		{
			// After a reset the field is left off the wire, which is not the same as sending 0.
			_decimal_places = null;
		}
	}

	/// <summary>
	/// This message returns currency to master currency rates information.
	/// </summary>
	[ProtoContract]
	public class CurrencyRatesReport : IExtensible
	{
		private IExtension extensionObject;

		/// <summary>
		/// Never null; an empty report deserializes to an empty list.
		/// </summary>
		private readonly List<BrokerageCurrencyRates> _brokerage_currency_rates = new List<BrokerageCurrencyRates>();

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary>
		/// Brokerage currency rates.
		/// </summary>
		[ProtoMember(1, Name = "brokerage_currency_rates")]
		public List<BrokerageCurrencyRates> BrokerageCurrencyRates => _brokerage_currency_rates;
	}

	/// <summary>
	/// This message requests currency to master currency rates information.
	/// </summary>
	[ProtoContract]
	public class CurrencyRatesRequest : IExtensible
	{
		/// <summary>
		/// Has no fields; the type of the message alone is the request.
		/// </summary>
		private IExtension extensionObject;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}
	}

	/// <summary>
	/// This message returns balances currency values for each clearing account and currency of the latest available statement date.
	/// </summary>
	[ProtoContract]
	public class LastStatementBalancesReport : IExtensible
	{
		private IExtension extensionObject;

		private readonly List<Balance> _balances = new List<Balance>();

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary>
		/// Balances values.
		/// </summary>
		[ProtoMember(1, Name = "balances")]
		public List<Balance> Balances => _balances;
	}

	/// <summary>
	/// This message requests balances currency values for each clearing account and currency of the latest available statement date.
	/// </summary>
	[ProtoContract]
	public class LastStatementBalancesRequest : IExtensible
	{
		private IExtension extensionObject;

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}
	}

	/// <summary>
	/// This message defines commission sales series.
	/// </summary>
	[ProtoContract]
	public class SalesSeries : IExtensible
	{
		private IExtension extensionObject;

		private string _number;

		private string _name;

		/// <summary>
		/// Never null; a series with no accounts arrives as an empty list.
		/// </summary>
		private readonly List<Account> _accounts = new List<Account>();

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}

		/// <summary>
		/// Unique series ID.
		/// </summary>
		[ProtoMember(1, Name = "number", IsRequired = true)]
		public string Number
		{
			get
			{
				return _number;
			}
			set
			{
				_number = value;
			}
		}

		/// <summary>
		/// Series name.
		/// </summary>
		[ProtoMember(2, Name = "name", IsRequired = true)]
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		/// <summary>
		/// Accounts associated with.
		/// </summary>
		[ProtoMember(3, Name = "accounts")]
		public List<Account> Accounts => _accounts;
	}
}
