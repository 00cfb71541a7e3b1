/*
 * Holds eight optional double-valued yields as a protobuf-net message, with tags 1 to 8. Each
 * value lives in a nullable backing field, so a yield that was never set is kept apart from one
 * set to zero. The getter returns 0 when the field is unset. The ShouldSerialize method tells
 * protobuf-net whether to write the field, and the Reset method returns it to unset. Fields read
 * from the wire that this contract does not declare are kept in the extension object, so they can
 * be written back out.
 */
namespace MarketData2;

[global::ProtoBuf.ProtoContract()]
public class MarketYields : global::ProtoBuf.IExtensible
{
  /// <summary>
  /// Stores fields whose numbers this contract does not declare; protobuf-net creates it on demand
  /// only when createIfMissing is true.
  /// </summary>
  private global::ProtoBuf.IExtension __pbn__extensionData;
  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);

  /// <summary>
  /// Null means the field is absent; setting YieldOfOpenPrice, even to 0, makes it non-null so that
  /// it is written.
  /// </summary>
  private double? _yield_of_open_price;
  [global::ProtoBuf.ProtoMember(1, Name = @"yield_of_open_price")]
  public double YieldOfOpenPrice
  {
    get => _yield_of_open_price ?? default;
    set => _yield_of_open_price = value;
  }
  /// <summary>
  /// protobuf-net finds this method by naming convention; returning false skips tag 1, so an unset
  /// yield is not sent as an explicit 0.
  /// </summary>
  public bool ShouldSerializeYieldOfOpenPrice() => _yield_of_open_price != null;
  /// <summary>
  /// After a reset the getter again returns 0 and the field is left off the wire.
  /// </summary>
  public void ResetYieldOfOpenPrice() => _yield_of_open_price = null;

  private double? _yield_of_high_price;
  [global::ProtoBuf.ProtoMember(2, Name = @"yield_of_high_price")]
  public double YieldOfHighPrice
  {
    get => _yield_of_high_price ?? default;
    set => _yield_of_high_price = value;
  }
  public bool ShouldSerializeYieldOfHighPrice() => _yield_of_high_price != null;
  public void ResetYieldOfHighPrice() => _yield_of_high_price = null;

  private double? _yield_of_low_price;
  [global::ProtoBuf.ProtoMember(3, Name = @"yield_of_low_price")]
  public double YieldOfLowPrice
  {
    get => _yield_of_low_price ?? default;
    set => _yield_of_low_price = value;
  }
  public bool ShouldSerializeYieldOfLowPrice() => _yield_of_low_price != null;
  public void ResetYieldOfLowPrice() => _yield_of_low_price = null;

  private double? _yield_of_last_price;
  [global::ProtoBuf.ProtoMember(4, Name = @"yield_of_last_price")]
  public double YieldOfLastPrice
  {
    get => _yield_of_last_price ?? default;
    set => _yield_of_last_price = value;
  }
  public bool ShouldSerializeYieldOfLastPrice() => _yield_of_last_price != null;
  public void ResetYieldOfLastPrice() => _yield_of_last_price = null;

  private double? _yield_of_yesterday_settlement;
  [global::ProtoBuf.ProtoMember(5, Name = @"yield_of_yesterday_settlement")]
  public double YieldOfYesterdaySettlement
  {
    get => _yield_of_yesterday_settlement ?? default;
    set => _yield_of_yesterday_settlement = value;
  }
  public bool ShouldSerializeYieldOfYesterdaySettlement() => _yield_of_yesterday_settlement != null;
  public void ResetYieldOfYesterdaySettlement() => _yield_of_yesterday_settlement = null;

  private double? _yield_of_yesterday_last;
  [global::ProtoBuf.ProtoMember(6, Name = @"yield_of_yesterday_last")]
  public double YieldOfYesterdayLast
  {
    get => _yield_of_yesterday_last ?? default;
    set => _yield_of_yesterday_last = value;
  }
  public bool ShouldSerializeYieldOfYesterdayLast() => _yield_of_yesterday_last != null;
  public void ResetYieldOfYesterdayLast() => _yield_of_yesterday_last = null;

  private double? _yield_of_indicative_open;
  [global::ProtoBuf.ProtoMember(7, Name = @"yield_of_indicative_open")]
  public double YieldOfIndicativeOpen
  {
    get => _yield_of_indicative_open ?? default;
    set => _yield_of_indicative_open = value;
  }
  public bool ShouldSerializeYieldOfIndicativeOpen() => _yield_of_indicative_open != null;
  public void ResetYieldOfIndicativeOpen() => _yield_of_indicative_open = null;

  /// <summary>
  /// Tag 8 is the last one used; a new field needs a new, unused number, because renumbering
  /// existing tags breaks data that is already encoded.
  /// </summary>
  private double? _yield_of_settlement;
  [global::ProtoBuf.ProtoMember(8, Name = @"yield_of_settlement")]
  public double YieldOfSettlement
  {
    get => _yield_of_settlement ?? default;
    set => _yield_of_settlement = value;
  }
  public bool ShouldSerializeYieldOfSettlement() => _yield_of_settlement != null;
  public void ResetYieldOfSettlement() => _yield_of_settlement = null;
}
