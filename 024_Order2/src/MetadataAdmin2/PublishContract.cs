/*
 * Defines the protobuf-net wire shape of a message that carries a security id, several long date
 * fields, several uint contract ids, a description, a preview flag, a repeated list of contributor
 * parameters and a uint array. Each optional scalar lives in a nullable backing field, so an unset
 * value is distinct from zero or empty. The public getter hides that distinction by returning the
 * default, while the ShouldSerialize/Reset pair exposes and clears it. protobuf-net finds those
 * pairs by naming convention and writes a member only when its ShouldSerialize method returns
 * true.
 */
namespace MetadataAdmin2 {
	[global::ProtoBuf.ProtoContract()]
	public class PublishContract : global::ProtoBuf.IExtensible
	  {
	    
	    /// <summary>
	    /// Keeps fields the reader did not recognise, such as tags from a newer schema, so they
	    /// survive a decode and re-encode; it is created on demand through GetExtensionObject.
	    /// </summary>
	    private global::ProtoBuf.IExtension extensionObject;
	    
	    private string _SecurityId;
	    /// <summary>
	    /// Null in any of these nullable fields means not set: after MaturityDate = 0 the field
	    /// holds 0, not null, so the zero is written, whereas a fresh instance writes nothing for
	    /// tag 2.
	    /// </summary>
	    private long? _MaturityDate;
	    private long? _LastTradingDate;
	    private uint? _SourceContractId;
	    private long? _FirstNoticeDate;
	    private long? _LastDeliveryDate;
	    /// <summary>
	    /// Readonly and getter-only, so callers add to this list rather than replace it, and
	    /// protobuf-net appends decoded items to it; decoding into an existing instance therefore
	    /// merges the lists.
	    /// </summary>
	    private readonly global::System.Collections.Generic.List<global::MetadataAdmin2.ContributorParameters> _ContributorParameters = new global::System.Collections.Generic.List<global::MetadataAdmin2.ContributorParameters>();
	    private string _Description;
	    private bool? _Preview;
	    private uint? _PreviousContractId;
	    private uint? _CurrencyRateContractId;
	    private uint? _CurrencyHedgeContractId;
	    /// <summary>
	    /// Unlike the scalars, this has no ShouldSerialize/Reset pair; the array reference itself
	    /// is its only state.
	    /// </summary>
	    private uint[] _ClearedFields;

	    [global::ProtoBuf.ProtoMember(1, Name=@"security_id")]
	    [global::System.ComponentModel.DefaultValue("")]
	    public string SecurityId
	    {
	      // An unset id reads as "", so only ShouldSerializeSecurityId tells unset apart from an
	      // explicit empty string.
	      get { return _SecurityId ?? ""; }
	      set { _SecurityId = value; }
	    }
	    public bool ShouldSerializeSecurityId() { return _SecurityId != null; }
	    /// <summary>
	    /// Returns the member to the unset state, after which the getter again yields "" and tag 1
	    /// is not written.
	    /// </summary>
	    public void ResetSecurityId() { _SecurityId = null; }

	    /// <summary>
	    /// TwosComplement writes the long as a plain varint rather than zigzag, so any negative
	    /// value costs ten bytes on the wire; the same holds for tags 3, 5 and 6.
	    /// </summary>
	    [global::ProtoBuf.ProtoMember(2, Name=@"maturity_date", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
	    public long MaturityDate
	    {
	      // Unset reads as 0, the same as an explicit 0; use ShouldSerializeMaturityDate to tell
	      // them apart.
	      get { return _MaturityDate ?? default(long); }
	      set { _MaturityDate = value; }
	    }
	    public bool ShouldSerializeMaturityDate() { return _MaturityDate != null; }
	    public void ResetMaturityDate() { _MaturityDate = null; }

	    [global::ProtoBuf.ProtoMember(3, Name=@"last_trading_date", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
	    public long LastTradingDate
	    {
	      get { return _LastTradingDate ?? default(long); }
	      set { _LastTradingDate = value; }
	    }
	    public bool ShouldSerializeLastTradingDate() { return _LastTradingDate != null; }
	    public void ResetLastTradingDate() { _LastTradingDate = null; }

	    /// <summary>
	    /// With no DataFormat given, the uint ids use the default unsigned varint encoding.
	    /// </summary>
	    [global::ProtoBuf.ProtoMember(4, Name=@"source_contract_id")]
	    public uint SourceContractId
	    {
	      get { return _SourceContractId ?? default(uint); }
	      set { _SourceContractId = value; }
	    }
	    public bool ShouldSerializeSourceContractId() { return _SourceContractId != null; }
	    public void ResetSourceContractId() { _SourceContractId = null; }

	    [global::ProtoBuf.ProtoMember(5, Name=@"first_notice_date", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
	    public long FirstNoticeDate
	    {
	      get { return _FirstNoticeDate ?? default(long); }
	      set { _FirstNoticeDate = value; }
	    }
	    public bool ShouldSerializeFirstNoticeDate() { return _FirstNoticeDate != null; }
	    public void ResetFirstNoticeDate() { _FirstNoticeDate = null; }

	    [global::ProtoBuf.ProtoMember(6, Name=@"last_delivery_date", DataFormat = global::ProtoBuf.DataFormat.TwosComplement)]
	    public long LastDeliveryDate
	    {
	      get { return _LastDeliveryDate ?? default(long); }
	      set { _LastDeliveryDate = value; }
	    }
	    public bool ShouldSerializeLastDeliveryDate() { return _LastDeliveryDate != null; }
	    public void ResetLastDeliveryDate() { _LastDeliveryDate = null; }

	    /// <summary>
	    /// Has no setter and no ShouldSerialize method; an empty list emits no bytes for tag 7.
	    /// </summary>
	    [global::ProtoBuf.ProtoMember(7, Name=@"contributor_parameters")]
	    public global::System.Collections.Generic.List<global::MetadataAdmin2.ContributorParameters> ContributorParameters
	    {
	      get { return _ContributorParameters; }
	    }
		

	    [global::ProtoBuf.ProtoMember(8, Name=@"description")]
	    [global::System.ComponentModel.DefaultValue("")]
	    public string Description
	    {
	      get { return _Description ?? ""; }
	      set { _Description = value; }
	    }
	    public bool ShouldSerializeDescription() { return _Description != null; }
	    public void ResetDescription() { _Description = null; }

	    [global::ProtoBuf.ProtoMember(9, Name=@"preview")]
	    public bool Preview
	    {
	      // Unset reads as false, so a false from the getter does not prove the flag was sent.
	      get { return _Preview ?? default(bool); }
	      set { _Preview = value; }
	    }
	    public bool ShouldSerializePreview() { return _Preview != null; }
	    public void ResetPreview() { _Preview = null; }

	    [global::ProtoBuf.ProtoMember(10, Name=@"previous_contract_id")]
	    public uint PreviousContractId
	    {
	      get { return _PreviousContractId ?? default(uint); }
	      set { _PreviousContractId = value; }
	    }
	    public bool ShouldSerializePreviousContractId() { return _PreviousContractId != null; }
	    public void ResetPreviousContractId() { _PreviousContractId = null; }

	    /// <summary>
	    /// Tags jump from 10 to 12 and 13, and 11 is declared last. The tag number, not the
	    /// position in the class, identifies each field on the wire, so renumbering any member
	    /// breaks existing encoded messages.
	    /// </summary>
	    [global::ProtoBuf.ProtoMember(12, Name=@"currency_rate_contract_id")]
	    public uint CurrencyRateContractId
	    {
	      get { return _CurrencyRateContractId ?? default(uint); }
	      set { _CurrencyRateContractId = value; }
	    }
	    public bool ShouldSerializeCurrencyRateContractId() { return _CurrencyRateContractId != null; }
	    public void ResetCurrencyRateContractId() { _CurrencyRateContractId = null; }

	    [global::ProtoBuf.ProtoMember(13, Name=@"currency_hedge_contract_id")]
	    public uint CurrencyHedgeContractId
	    {
	      get { return _CurrencyHedgeContractId ?? default(uint); }
	      set { _CurrencyHedgeContractId = value; }
	    }
	    public bool ShouldSerializeCurrencyHedgeContractId() { return _CurrencyHedgeContractId != null; }
	    public void ResetCurrencyHedgeContractId() { _CurrencyHedgeContractId = null; }

	    [global::ProtoBuf.ProtoMember(11, Name=@"cleared_fields")]
	    public uint[] ClearedFields
	    {
	      get { return _ClearedFields; }
	      set { _ClearedFields = value; }
	    }

	    
	    /// <summary>
	    /// Explicit interface member through which protobuf-net reaches the extension store; the
	    /// helper creates the store via the ref only when createIfMissing is true.
	    /// </summary>
	    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
	    {
	      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
	    }
	  }
	}
