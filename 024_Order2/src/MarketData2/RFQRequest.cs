/*
 * Describes a request for quotation sent as a protobuf-net message, naming the account, contract,
 * side, size, manual flag, times and a client regulatory algorithm identifier. Scalars sit in
 * nullable fields with ShouldSerialize and Reset pairs, so each one is written only after it has
 * been assigned. The size and the two timestamps are simply omitted when null.
 */
using ProtoBuf;

namespace MarketData2;
[global::ProtoBuf.ProtoContract()]
public partial class RFQRequest : global::ProtoBuf.IExtensible
{
  
  private uint? _client_request_id;
  private int? _account_id;
  private uint? _contract_id;
  private bool? _is_manual;
  private uint? _side;
  private Cqg.Decimal _size;
  private System.DateTime? _execution_utc_timestamp;
  private uint? _client_regulatory_algorithm_id;
  private System.DateTime? _expiration_utc_timestamp;
  
  [global::ProtoBuf.ProtoMember(1, Name = "client_request_id")]
  public uint ClientRequestId
  {
    get { return _client_request_id ?? default(uint); }
    set { _client_request_id = value; }
  }
  public bool ShouldSerializeClientRequestId()
  {
    return _client_request_id != null;
  }

  public void ResetClientRequestId()
  {
    _client_request_id = null;
  }

  /// <summary>
  /// ZigZag encoding keeps negative account numbers short on the wire: -1 is written as 1 and 1 as
  /// 2. Plain varint would spend ten bytes on -1.
  /// </summary>
  [global::ProtoBuf.ProtoMember(2, Name = "account_id", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public int AccountId
  {
    get { return _account_id ?? default(int); }
    set { _account_id = value; }
  }
  public bool ShouldSerializeAccountId()
  {
    return _account_id != null;
  }

  public void ResetAccountId()
  {
    _account_id = null;
  }

  [global::ProtoBuf.ProtoMember(3, Name = "contract_id")]
  public uint ContractId
  {
    get { return _contract_id ?? default(uint); }
    set { _contract_id = value; }
  }
  public bool ShouldSerializeContractId()
  {
    return _contract_id != null;
  }

  public void ResetContractId()
  {
    _contract_id = null;
  }

  [global::ProtoBuf.ProtoMember(4, Name = "is_manual")]
  public bool IsManual
  {
    get { return _is_manual ?? default(bool); }
    set { _is_manual = value; }
  }
  public bool ShouldSerializeIsManual()
  {
    return _is_manual != null;
  }

  public void ResetIsManual()
  {
    _is_manual = null;
  }

  /// <summary>
  /// Side is a raw uint. The Rfq.Side enum names the values 0 to 3, but nothing here limits the
  /// number.
  /// </summary>
  [global::ProtoBuf.ProtoMember(5, Name = "side")]
  public uint Side
  {
    get { return _side ?? default(uint); }
    set { _side = value; }
  }
  public bool ShouldSerializeSide()
  {
    return _side != null;
  }

  public void ResetSide()
  {
    _side = null;
  }

  /// <summary>
  /// There is no ShouldSerialize pair here, so a null Size is just left out, and IsRequired = false
  /// keeps it optional.
  /// </summary>
  [global::ProtoBuf.ProtoMember(6, Name = "size", IsRequired = false)]
  public Cqg.Decimal Size
  {
    get { return _size; }
    set { _size = value; }
  }

  /// <summary>
  /// The WellKnown format writes the DateTime as a protobuf Timestamp, in seconds and nanoseconds
  /// since the Unix epoch. A null value is not written.
  /// </summary>
  [global::ProtoBuf.ProtoMember(7, Name = "execution_utc_timestamp", DataFormat = global::ProtoBuf.DataFormat.WellKnown)]
  public System.DateTime? ExecutionUtcTimestamp
  {
    get { return _execution_utc_timestamp; }
    set { _execution_utc_timestamp = value; }
  }

  [global::ProtoBuf.ProtoMember(8, Name = "client_regulatory_algorithm_id")]
  public uint ClientRegulatoryAlgorithmId
  {
    get { return _client_regulatory_algorithm_id ?? default(uint); }
    set { _client_regulatory_algorithm_id = value; }
  }
  public bool ShouldSerializeClientRegulatoryAlgorithmId()
  {
    return _client_regulatory_algorithm_id != null;
  }

  public void ResetClientRegulatoryAlgorithmId()
  {
    _client_regulatory_algorithm_id = null;
  }

  [global::ProtoBuf.ProtoMember(9, Name = "expiration_utc_timestamp", DataFormat = global::ProtoBuf.DataFormat.WellKnown)]
  public System.DateTime? ExpirationUtcTimestamp
  {
    get { return _expiration_utc_timestamp; }
    set { _expiration_utc_timestamp = value; }
  }
  
  /// <summary>
  /// Holds fields from the stream that this contract does not declare, so they survive a read
  /// followed by a rewrite.
  /// </summary>
  private ProtoBuf.IExtension extensionObject;
  ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
}
