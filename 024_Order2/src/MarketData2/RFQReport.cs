/*
 * Carries the reply to an RFQ request as a protobuf-net message, with a client request identifier,
 * an exchange request identifier, a numeric status, optional details text and the regulatory
 * algorithm identifier in effect. Each scalar sits in a nullable field, so that never set differs
 * from a zero or empty value. The paired ShouldSerialize and Reset methods let the serializer skip
 * unset fields and let callers clear them.
 */
using System.ComponentModel;
using ProtoBuf;

namespace MarketData2;
[global::ProtoBuf.ProtoContract()]
public partial class RFQReport : global::ProtoBuf.IExtensible
{
  
  /// <summary>
  /// Null means unset. The getter then reads 0, but ShouldSerializeClientRequestId returns false,
  /// so tag 1 is not written. Assigning 0 explicitly makes the field non-null, and then it is
  /// written.
  /// </summary>
  private uint? _client_request_id;
  private string _exchange_request_id;
  private uint? _status_code;
  private Shared1.Text _details;
  
  private uint? _effective_regulatory_algorithm_id;
  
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

  [global::ProtoBuf.ProtoMember(2, Name = "exchange_request_id")]
  [global::System.ComponentModel.DefaultValue("")]
  public string ExchangeRequestId
  {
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

  /// <summary>
  /// No Name is given, so the member name is used in schema text, while the wire uses tag 3 alone.
  /// The value is a raw uint, so a code outside StatusCode, such as 104, is kept exactly as read.
  /// </summary>
  [global::ProtoBuf.ProtoMember(3)]
  public uint status_code
  {
    get { return _status_code ?? default(uint); }
    set { _status_code = value; }
  }
  public bool ShouldSerializestatus_code()
  {
    return _status_code != null;
  }

  public void Resetstatus_code()
  {
    _status_code = null;
  }

  [global::ProtoBuf.ProtoMember(4, Name = "details", IsRequired = false)]
  public Shared1.Text Details
  {
    get { return _details; }
    set { _details = value; }
  }

  [global::ProtoBuf.ProtoMember(5, Name = "effective_regulatory_algorithm_id")]
  public uint EffectiveRegulatoryAlgorithmId
  {
    get { return _effective_regulatory_algorithm_id ?? default(uint); }
    set { _effective_regulatory_algorithm_id = value; }
  }
  public bool ShouldSerializeEffectiveRegulatoryAlgorithmId()
  {
    return _effective_regulatory_algorithm_id != null;
  }

  public void ResetEffectiveRegulatoryAlgorithmId()
  {
    _effective_regulatory_algorithm_id = null;
  }


  private ProtoBuf.IExtension extensionObject;
  ProtoBuf.IExtension ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);

  [global::ProtoBuf.ProtoContract()]
  public enum StatusCode
  {
    [global::ProtoBuf.ProtoEnum(Name = "STATUS_CODE_SUCCESS")]
    StatusCodeSuccess = 0,
    [global::ProtoBuf.ProtoEnum(Name = "STATUS_CODE_FAILURE")]
    StatusCodeFailure = 101,
    [global::ProtoBuf.ProtoEnum(Name = "STATUS_CODE_INVALID_PARAMS")]
    StatusCodeInvalidParams = 102,
    [global::ProtoBuf.ProtoEnum(Name = "STATUS_CODE_NOT_SUPPORTED_FOR_CONTRACT")]
    StatusCodeNotSupportedForContract = 103
  }
}
