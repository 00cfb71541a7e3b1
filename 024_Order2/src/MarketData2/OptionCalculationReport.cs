/*
 * Describes a reply to an option calculation as a protobuf-net message. It carries a request id, a
 * status code, a time bound, an interest rate, a scaled underlying price, a list of
 * OptionCalculationValues and optional details text. The scalar fields use nullable backing fields
 * with ShouldSerialize and Reset methods, so a missing value is distinct from zero. The status is
 * stored as a raw uint named status_code, and the nested StatusCode enum names the codes it can be
 * compared against.
 */
namespace MarketData2;

[global::ProtoBuf.ProtoContract()]
public class OptionCalculationReport : global::ProtoBuf.IExtensible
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

  private uint? _status_code;
  /// <summary>
  /// No Name is given, so protobuf-net uses the member name status_code; the property and its
  /// ShouldSerialize and Reset methods must keep this exact lower-case spelling for the convention
  /// to find them.
  /// </summary>
  [global::ProtoBuf.ProtoMember(2)]
  public uint status_code
  {
    get => _status_code ?? default;
    set => _status_code = value;
  }
  public bool ShouldSerializestatus_code() => _status_code != null;
  public void Resetstatus_code() => _status_code = null;

  private long? _up_to_utc_time;
  [global::ProtoBuf.ProtoMember(3, Name = @"up_to_utc_time")]
  public long UpToUtcTime
  {
    get => _up_to_utc_time ?? default;
    set => _up_to_utc_time = value;
  }
  public bool ShouldSerializeUpToUtcTime() => _up_to_utc_time != null;
  public void ResetUpToUtcTime() => _up_to_utc_time = null;

  private double? _interest_rate;
  [global::ProtoBuf.ProtoMember(4, Name = @"interest_rate")]
  public double InterestRate
  {
    get => _interest_rate ?? default;
    set => _interest_rate = value;
  }
  public bool ShouldSerializeInterestRate() => _interest_rate != null;
  public void ResetInterestRate() => _interest_rate = null;

  private int? _scaled_underlying_price;
  /// <summary>
  /// ZigZag encoding keeps negative prices short on the wire, whereas plain varint encoding spends
  /// ten bytes on any negative int.
  /// </summary>
  [global::ProtoBuf.ProtoMember(5, Name = @"scaled_underlying_price", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public int ScaledUnderlyingPrice
  {
    get => _scaled_underlying_price ?? default;
    set => _scaled_underlying_price = value;
  }
  public bool ShouldSerializeScaledUnderlyingPrice() => _scaled_underlying_price != null;
  public void ResetScaledUnderlyingPrice() => _scaled_underlying_price = null;

  /// <summary>
  /// Readonly and getter-only, so callers add items rather than replace the list, and protobuf-net
  /// fills it in place during deserialization; an empty list writes nothing.
  /// </summary>
  private readonly global::System.Collections.Generic.List<OptionCalculationValues> _values = new global::System.Collections.Generic.List<OptionCalculationValues>();
  [global::ProtoBuf.ProtoMember(6, Name = @"values")]
  public global::System.Collections.Generic.List<OptionCalculationValues> Values
  {
    get => _values;
  }

  private global::Shared1.Text _details;
  [global::ProtoBuf.ProtoMember(7, Name = @"details")]
  public global::Shared1.Text Details
  {
    get => _details;
    set => _details = value;
  }

  private bool? _is_report_complete;
  /// <summary>
  /// Unlike the other scalars, this defaults to true: an unset flag reads as true, so a report
  /// counts as complete unless false was explicitly sent.
  /// </summary>
  [global::ProtoBuf.ProtoMember(8, Name = @"is_report_complete", IsRequired = false)]
  [global::System.ComponentModel.DefaultValue(true)]
  public bool IsReportComplete
  {
    get => _is_report_complete ?? true;
    set => _is_report_complete = value;
  }
  public bool ShouldSerializeIsReportComplete() => _is_report_complete != null;
  public void ResetIsReportComplete() => _is_report_complete = null;

  /// <summary>
  /// Values arrive in status_code as a uint, so compare them with a cast, for example
  /// (StatusCode)report.status_code == StatusCode.StatusCodeUpdate when the field holds 3.
  /// </summary>
  [global::ProtoBuf.ProtoContract()]
  public enum StatusCode
  {
        
    [global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_SUBSCRIBED")]
    StatusCodeSubscribed = 1,
        
    [global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_DROPPED")]
    StatusCodeDropped = 2,
        
    [global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_UPDATE")]
    StatusCodeUpdate = 3,
        
    [global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_DISCONNECTED")]
    StatusCodeDisconnected = 4,
        
    [global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_FAILURE")]
    StatusCodeFailure = 101,
        
    [global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_INVALID_PARAMS")]
    StatusCodeInvalidParams = 102,
        
    [global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_ACCESS_DENIED")]
    StatusCodeAccessDenied = 103,
        
    [global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_SUBSCRIPTION_LIMIT_VIOLATION")]
    StatusCodeSubscriptionLimitViolation = 104,
        
    [global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_REQUEST_RATE_LIMIT_VIOLATION")]
    StatusCodeRequestRateLimitViolation = 105,
        
    [global::ProtoBuf.ProtoEnum(Name = @"STATUS_CODE_DELETED")]
    StatusCodeDeleted = 106,
  }

}
