/*
 * Carries a protobuf-net request for option calculations. It holds a request id, an
 * OptionCalculationParameters message with the maturity and strikes, and a request type stored as
 * a raw uint whose named values are in the nested RequestType enum.
 */
namespace MarketData2;

[global::ProtoBuf.ProtoContract()]
public class OptionCalculationRequest : global::ProtoBuf.IExtensible
{
  private global::ProtoBuf.IExtension __pbn__extensionData;
  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

  private uint? _request_id;
  [global::ProtoBuf.ProtoMember(1, Name = @"request_id")]
  public uint RequestId
  {
    get => _request_id ?? default;
    set => _request_id = value;
  }
  public bool ShouldSerializeRequestId() => _request_id != null;
  public void ResetRequestId() => _request_id = null;

  /// <summary>
  /// A message field with no nullable wrapper: null means absent, and the field is then simply not
  /// written.
  /// </summary>
  private OptionCalculationParameters _option_calculation_parameters;
  [global::ProtoBuf.ProtoMember(2, Name = @"option_calculation_parameters")]
  public OptionCalculationParameters OptionCalculationParameters
  {
    get => _option_calculation_parameters;
    set => _option_calculation_parameters = value;
  }

  private uint? _request_type;
  /// <summary>
  /// With no Name given, the wire name is the member name request_type, and
  /// ShouldSerializerequest_type must match that spelling exactly.
  /// </summary>
  [global::ProtoBuf.ProtoMember(3)]
  public uint request_type
  {
    get => _request_type ?? default;
    set => _request_type = value;
  }
  public bool ShouldSerializerequest_type() => _request_type != null;
  public void Resetrequest_type() => _request_type = null;

  [global::ProtoBuf.ProtoContract()]
  public enum RequestType
  {
        
    [global::ProtoBuf.ProtoEnum(Name = @"REQUEST_TYPE_SUBSCRIBE")]
    RequestTypeSubscribe = 2,
        
    [global::ProtoBuf.ProtoEnum(Name = @"REQUEST_TYPE_DROP")]
    RequestTypeDrop = 3,
  }

}
