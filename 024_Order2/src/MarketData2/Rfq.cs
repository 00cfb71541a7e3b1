/*
 * Describes one request for quotation inside market data, as a protobuf-net message with the
 * contract name RFQ: an exchange request identifier, a timestamp, a side, a volume and an
 * expiration time. The identifier and side are tracked with nullable fields and ShouldSerialize
 * and Reset pairs. The volume and the timestamps are omitted when null.
 */
namespace MarketData2;

[global::ProtoBuf.ProtoContract(Name = @"RFQ")]
public partial class Rfq : global::ProtoBuf.IExtensible
{
  
  private string _exchange_request_id;
  private System.DateTime? _utc_timestamp;
  private uint? _side;
  private Cqg.Decimal _volume;
  private System.DateTime? _expiration_utc_timestamp;
  
  [global::ProtoBuf.ProtoMember(1, Name = "exchange_request_id")]
  [global::System.ComponentModel.DefaultValue("")]
  public string ExchangeRequestId
  {
    // Reads as "" when unset, which matches DefaultValue(""). ShouldSerializeExchangeRequestId
    // still tells never set apart from set to empty.
    get { return _exchange_request_id ?? ""; }
    set { _exchange_request_id = value; }
  }
  public bool ShouldSerializeExchangeRequestId()
  {
    return _exchange_request_id != null;
  }

  public void ResetExchangeRequestId()
  {
    _exchange_request_id = null;
  }

  [global::ProtoBuf.ProtoMember(2, Name = "utc_timestamp", DataFormat = global::ProtoBuf.DataFormat.WellKnown)]
  public System.DateTime? UtcTimestamp
  {
    get { return _utc_timestamp; }
    set { _utc_timestamp = value; }
  }

  /// <summary>
  /// A raw uint carried by tag 3 alone. The nested Side enum names 0 as any, 1 as bid, 2 as ask and
  /// 3 as cross, and any other number is kept unchanged.
  /// </summary>
  [global::ProtoBuf.ProtoMember(3)]
  public uint side
  {
    get { return _side ?? default(uint); }
    set { _side = value; }
  }
  public bool ShouldSerializeside()
  {
    return _side != null;
  }

  public void Resetside()
  {
    _side = null;
  }

  [global::ProtoBuf.ProtoMember(4, Name = "volume", IsRequired = false)]
  public Cqg.Decimal Volume
  {
    get { return _volume; }
    set { _volume = value; }
  }

  /// <summary>
  /// Written as a protobuf Timestamp, and a null value leaves tag 5 out.
  /// </summary>
  [global::ProtoBuf.ProtoMember(5, Name = "expiration_utc_timestamp", DataFormat = global::ProtoBuf.DataFormat.WellKnown)]
  public System.DateTime? ExpirationUtcTimestamp
  {
    get { return _expiration_utc_timestamp; }
    set { _expiration_utc_timestamp = value; }
  }
  
  private ProtoBuf.IExtension extensionObject;
  ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

  [global::ProtoBuf.ProtoContract()]
  public enum Side
  {
    [global::ProtoBuf.ProtoEnum(Name = "SIDE_ANY")]
    SideAny = 0,
    [global::ProtoBuf.ProtoEnum(Name = "SIDE_BID")]
    SideBid = 1,
    [global::ProtoBuf.ProtoEnum(Name = "SIDE_ASK")]
    SideAsk = 2,
    [global::ProtoBuf.ProtoEnum(Name = "SIDE_CROSS")]
    SideCross = 3
  }

}
