/*
 * Carries the result of a market data subscription request for one contract as a protobuf-net
 * message. Contract id, status code and level are required fields, so they are written on every
 * serialization. Every other field is optional, and its backing field can be null, so whether it
 * is present is tracked apart from its value. For each optional scalar, the getter substitutes a
 * default when the field is unset, the matching ShouldSerialize method tells protobuf-net whether
 * to write it, and the Reset method makes it absent again. Wire fields this class does not declare
 * are kept in the extension store.
 */
namespace MarketData2;

[global::ProtoBuf.ProtoContract]
public class MarketDataSubscriptionStatus : global::ProtoBuf.IExtensible
{
	/// <summary>
	/// Holds wire fields whose numbers this class does not declare; GetExtensionObject creates it
	/// only on request, so a message without unknown fields allocates none.
	/// </summary>
	private global::ProtoBuf.IExtension _extensionData;
	private uint _contractId;
	/// <summary>
	/// Raw status number rather than the StatusCode enum, so a code missing from the enum still
	/// fits; compare by casting, e.g. a value of 103 gives (StatusCode)status_code ==
	/// StatusCode.StatusCodeAccessDenied.
	/// </summary>
	private uint _status_code;
	private uint _level;
	private string _textMessage;
	private global::Shared1.Text _details;
	/// <summary>
	/// These nullable fields let an unset field (null) differ from one set to false or zero; only
	/// the ShouldSerialize methods can see that difference, because the getters hide it.
	/// </summary>
	private long? _reserved1;
	private bool? _pastQuotesIncluded;
	private bool? _obsoleteDiscretionaryQuotesIncluded;
	private bool? _sessionMarketValuesIncluded;
	private bool? _yieldsIncluded;
	private bool? _sourcePriceIncluded;
	private bool? _requestsForQuotationIncluded;
	private bool? _tradeAttributesIncluded;
	private bool? _marketStateIncluded;
	private bool? _offMarketTradesIncluded;
	private bool? _currencyRateIncluded;
	private uint? _requestId;
	private string _contributorId;

	/// <summary>
	/// Known values of status_code. The numbers are not contiguous: 0 and 1, then 101 to 107, then
	/// 110. Do not treat them as a dense range or use a value as an array index.
	/// </summary>
	[global::ProtoBuf.ProtoContract(Name = @"StatusCode")]
	public enum StatusCode
	{
		[global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_SUCCESS")]
		StatusCodeSuccess = 0,
		[global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_DISCONNECTED")]
		StatusCodeDisconnected = 1,
		[global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_FAILURE")]
		StatusCodeFailure = 101,
		[global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_INVALID_PARAMS")]
		StatusCodeInvalidParams = 102,
		[global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_ACCESS_DENIED")]
		StatusCodeAccessDenied = 103,
		[global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_DELETED")]
		StatusCodeDeleted = 104,
		[global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_SUBSCRIPTION_LIMIT_VIOLATION")]
		StatusCodeSubscriptionLimitViolation = 105,
		[global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_CONTRIBUTOR_REQUIRED")]
		StatusCodeContributorRequired = 106,
		[global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_SUBSCRIPTION_RATE_LIMIT_VIOLATION")]
		StatusCodeSubscriptionRateLimitViolation = 107,
		[global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_NOT_SUPPORTED")]
		StatusCodeNotSupported = 110
	}

	/// <summary>
	/// protobuf-net calls this to read or store unknown fields. With createIfMissing false it
	/// returns null when none were seen; with true it allocates the store into _extensionData.
	/// </summary>
	global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		=> global::ProtoBuf.Extensible.GetExtensionObject(ref _extensionData, createIfMissing);

	/// <summary>
	/// Required field 1, written even when zero, with plain varint encoding, so 300 takes two
	/// bytes.
	/// </summary>
	[global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"contract_id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
	public uint ContractId
	{
		get => _contractId;
		set => _contractId = value;
	}

	/// <summary>
	/// Required field 2, holding the numeric StatusCode value; because the field is required, 0
	/// (success) is still written.
	/// </summary>
	[global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"status_code", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
	public uint status_code
	{
		get => _status_code;
		set => _status_code = value;
	}

	/// <summary>
	/// Required field 3; nothing here restricts its range, so any uint is accepted.
	/// </summary>
	[global::ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"level", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
	public uint Level
	{
		get => _level;
		set => _level = value;
	}

	/// <summary>
	/// Obsolete field 4. The getter turns an absent value into an empty string, but
	/// ShouldSerializeTextMessage checks the raw field. An explicitly assigned empty string is
	/// therefore still written, and assigning null has the same effect as ResetTextMessage.
	/// </summary>
	[global::System.ComponentModel.DefaultValue("")]
	[global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"text_message", DataFormat = global::ProtoBuf.DataFormat.Default)]
	[global::System.ObsoleteAttribute()]
	public string TextMessage
	{
		get => _textMessage ?? string.Empty;
		set => _textMessage = value;
	}

	#region cgc interface member shouldserialize TextMessage
	/// <summary>Gets a value indicating presence of the TextMessage property</summary>
	public bool ShouldSerializeTextMessage() => _textMessage != null;
	/// <summary>Resets the TextMessage value (setting this the default value)</summary>
	public void ResetTextMessage() => _textMessage = null;
	#endregion

	/// <summary>
	/// The getter applies no default, so it returns null when the field was not set, and
	/// protobuf-net writes nothing for a null reference.
	/// </summary>
	[global::ProtoBuf.ProtoMember(18, IsRequired = false, Name = @"details", DataFormat = global::ProtoBuf.DataFormat.Default)]
	public global::Shared1.Text Details
	{
		get => _details;
		set => _details = value;
	}

	/// <summary>
	/// ZigZag encoding maps signed values to small unsigned ones before the varint: -1 becomes 1
	/// and 1 becomes 2. A small negative number then takes one byte instead of the ten that a two's
	/// complement varint needs.
	/// </summary>
	[global::ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"reserved1", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
	public long Reserved1
	{
		get => _reserved1 ?? default;
		set => _reserved1 = value;
	}

	#region cgc interface member ShouldSerialize Reserved1
	/// <summary>Gets a value indicating presence of the Reserved1 property</summary>
	public bool ShouldSerializeReserved1() => _reserved1 != null;
	/// <summary>Resets the Reserved1 value</summary>
	public void ResetReserved1() => _reserved1 = null;
	#endregion

	/// <summary>
	/// The optional flags below share one pattern. Reading an unset flag yields false, so call the
	/// flag's ShouldSerialize method to tell absent from false; assigning false makes the flag
	/// present, and it is then written.
	/// </summary>
	[global::ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"past_quotes_included", DataFormat = global::ProtoBuf.DataFormat.Default)]
	public bool PastQuotesIncluded
	{
		get => _pastQuotesIncluded ?? default(bool);
		set => _pastQuotesIncluded = value;
	}

	#region cgc interface member ShouldSerialize PastQuotesIncluded
	/// <summary>Gets a value indicating presence of the PastQuotesIncluded property</summary>
	public bool ShouldSerializePastQuotesIncluded() => _pastQuotesIncluded != null;
	/// <summary>Resets the PastQuotesIncluded value</summary>
	public void ResetPastQuotesIncluded() => _pastQuotesIncluded = null;
	#endregion

	/// <summary>
	/// This obsolete field 7 is still read and written like the other flags; once it is set,
	/// ResetObsoleteDiscretionaryQuotesIncluded is the way to stop it being sent.
	/// </summary>
	[global::ProtoBuf.ProtoMember(7, IsRequired = false, Name = @"obsolete_discretionary_quotes_included", DataFormat = global::ProtoBuf.DataFormat.Default)]
	[global::System.ObsoleteAttribute()]
	public bool ObsoleteDiscretionaryQuotesIncluded
	{
		get => _obsoleteDiscretionaryQuotesIncluded ?? default(bool);
		set => _obsoleteDiscretionaryQuotesIncluded = value;
	}

	#region cgc interface member ShouldSerialize ObsoleteDiscretionaryQuotesIncluded
	/// <summary>Gets a value indicating presence of the ObsoleteDiscretionaryQuotesIncluded property</summary>
	public bool ShouldSerializeObsoleteDiscretionaryQuotesIncluded() => _obsoleteDiscretionaryQuotesIncluded != null;
	/// <summary>Resets the ObsoleteDiscretionaryQuotesIncluded value</summary>
	public void ResetObsoleteDiscretionaryQuotesIncluded() => _obsoleteDiscretionaryQuotesIncluded = null;
	#endregion

	/// <summary>
	/// Field numbers here do not follow declaration order: 10 here and 9 next, with 16 and 17
	/// declared before 15. Matching is by number, so moving these properties changes nothing on the
	/// wire, but changing a number breaks compatibility with existing data.
	/// </summary>
	[global::ProtoBuf.ProtoMember(10, IsRequired = false, Name = @"session_market_values_included", DataFormat = global::ProtoBuf.DataFormat.Default)]
	public bool SessionMarketValuesIncluded
	{
		get => _sessionMarketValuesIncluded ?? default(bool);
		set => _sessionMarketValuesIncluded = value;
	}

	#region cgc interface member ShouldSerialize SessionMarketValuesIncluded
	/// <summary>Gets a value indicating presence of the SessionMarketValuesIncluded property</summary>
	public bool ShouldSerializeSessionMarketValuesIncluded() => _sessionMarketValuesIncluded != null;
	/// <summary>Resets the SessionMarketValuesIncluded value</summary>
	public void ResetSessionMarketValuesIncluded() => _sessionMarketValuesIncluded = null;
	#endregion

	[global::ProtoBuf.ProtoMember(9, IsRequired = false, Name = @"yields_included", DataFormat = global::ProtoBuf.DataFormat.Default)]
	public bool YieldsIncluded
	{
		get => _yieldsIncluded ?? default(bool);
		set => _yieldsIncluded = value;
	}

	#region cgc interface member ShouldSerialize YieldsIncluded
	/// <summary>Gets a value indicating presence of the YieldsIncluded property</summary>
	public bool ShouldSerializeYieldsIncluded() => _yieldsIncluded != null;
	/// <summary>Resets the YieldsIncluded value</summary>
	public void ResetYieldsIncluded() => _yieldsIncluded = null;
	#endregion

	[global::ProtoBuf.ProtoMember(11, IsRequired = false, Name = @"source_price_included", DataFormat = global::ProtoBuf.DataFormat.Default)]
	public bool SourcePriceIncluded
	{
		get => _sourcePriceIncluded ?? default(bool);
		set => _sourcePriceIncluded = value;
	}

	#region cgc interface member ShouldSerialize SourcePriceIncluded
	/// <summary>Gets a value indicating presence of the SourcePriceIncluded property</summary>
	public bool ShouldSerializeSourcePriceIncluded() => _sourcePriceIncluded != null;
	/// <summary>Resets the SourcePriceIncluded value</summary>
	public void ResetSourcePriceIncluded() => _sourcePriceIncluded = null;
	#endregion

	[global::ProtoBuf.ProtoMember(12, IsRequired = false, Name = @"requests_for_quotation_included", DataFormat = global::ProtoBuf.DataFormat.Default)]
	public bool RequestsForQuotationIncluded
	{
		get => _requestsForQuotationIncluded ?? default(bool);
		set => _requestsForQuotationIncluded = value;
	}

	#region cgc interface member ShouldSerialize RequestsForQuotationIncluded
	/// <summary>Gets a value indicating presence of the RequestsForQuotationIncluded property</summary>
	public bool ShouldSerializeRequestsForQuotationIncluded() => _requestsForQuotationIncluded != null;
	/// <summary>Resets the RequestsForQuotationIncluded value</summary>
	public void ResetRequestsForQuotationIncluded() => _requestsForQuotationIncluded = null;
	#endregion

	[global::ProtoBuf.ProtoMember(13, IsRequired = false, Name = @"trade_attributes_included", DataFormat = global::ProtoBuf.DataFormat.Default)]
	public bool TradeAttributesIncluded
	{
		get => _tradeAttributesIncluded ?? default(bool);
		set => _tradeAttributesIncluded = value;
	}

	#region cgc interface member ShouldSerialize TradeAttributesIncluded
	/// <summary>Gets a value indicating presence of the TradeAttributesIncluded property</summary>
	public bool ShouldSerializeTradeAttributesIncluded() => _tradeAttributesIncluded != null;
	/// <summary>Resets the TradeAttributesIncluded value</summary>
	public void ResetTradeAttributesIncluded() => _tradeAttributesIncluded = null;
	#endregion

	[global::ProtoBuf.ProtoMember(14, IsRequired = false, Name = @"market_state_included", DataFormat = global::ProtoBuf.DataFormat.Default)]
	public bool MarketStateIncluded
	{
		get => _marketStateIncluded ?? default(bool);
		set => _marketStateIncluded = value;
	}

	#region cgc interface member ShouldSerialize MarketStateIncluded
	/// <summary>Gets a value indicating presence of the MarketStateIncluded property</summary>
	public bool ShouldSerializeMarketStateIncluded() => _marketStateIncluded != null;
	/// <summary>Resets the MarketStateIncluded value</summary>
	public void ResetMarketStateIncluded() => _marketStateIncluded = null;
	#endregion

	[global::ProtoBuf.ProtoMember(16, IsRequired = false, Name = @"off_market_trades_included", DataFormat = global::ProtoBuf.DataFormat.Default)]
	public bool OffMarketTradesIncluded
	{
		get => _offMarketTradesIncluded ?? default(bool);
		set => _offMarketTradesIncluded = value;
	}

	#region cgc interface member ShouldSerialize OffMarketTradesIncluded
	/// <summary>Gets a value indicating presence of the OffMarketTradesIncluded property</summary>
	public bool ShouldSerializeOffMarketTradesIncluded() => _offMarketTradesIncluded != null;
	/// <summary>Resets the OffMarketTradesIncluded value</summary>
	public void ResetOffMarketTradesIncluded() => _offMarketTradesIncluded = null;
	#endregion

	[global::ProtoBuf.ProtoMember(17, IsRequired = false, Name = @"currency_rate_included", DataFormat = global::ProtoBuf.DataFormat.Default)]
	public bool CurrencyRateIncluded
	{
		get => _currencyRateIncluded ?? default(bool);
		set => _currencyRateIncluded = value;
	}

	#region cgc interface member ShouldSerialize CurrencyRateIncluded
	/// <summary>Gets a value indicating presence of the CurrencyRateIncluded property</summary>
	public bool ShouldSerializeCurrencyRateIncluded() => _currencyRateIncluded != null;
	/// <summary>Resets the CurrencyRateIncluded value</summary>
	public void ResetCurrencyRateIncluded() => _currencyRateIncluded = null;
	#endregion

	/// <summary>
	/// Optional field 15. The getter returns 0 both when the field is unset and when it is set to
	/// 0, so use ShouldSerializeRequestId to tell the two apart.
	/// </summary>
	[global::ProtoBuf.ProtoMember(15, IsRequired = false, Name = @"request_id", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
	public uint RequestId
	{
		get => _requestId ?? default;
		set => _requestId = value;
	}

	#region cgc interface member ShouldSerialize RequestId
	/// <summary>Gets a value indicating presence of the RequestId property</summary>
	public bool ShouldSerializeRequestId() => _requestId != null;
	/// <summary>Resets the RequestId value</summary>
	public void ResetRequestId() => _requestId = null;
	#endregion

	/// <summary>
	/// Field 8 is handled like TextMessage: the getter never returns null, but only a null backing
	/// field is left out of the output, so an empty string is still written.
	/// </summary>
	[global::System.ComponentModel.DefaultValue("")]
	[global::ProtoBuf.ProtoMember(8, IsRequired = false, Name = @"contributor_id", DataFormat = global::ProtoBuf.DataFormat.Default)]
	public string ContributorId
	{
		get => _contributorId ?? string.Empty;
		set => _contributorId = value;
	}

	#region cgc interface member shouldserialize ContributorId
	/// <summary>Gets a value indicating presence of the ContributorId property</summary>
	public bool ShouldSerializeContributorId() => _contributorId != null;
	/// <summary>Resets the ContributorId value (setting this the default value)</summary>
	public void ResetContributorId() => _contributorId = null;
	#endregion
}
