/*
 * Holds one real-time market data update for a single contract as a protobuf-net message: lists of
 * quotes, corrections, market values and RFQs, plus a snapshot flag, collapsing level, quote trade
 * date, detailed DOM and market state. The repeated fields are read-only list properties created
 * with the object, so the serializer appends into them, and callers add or clear items rather than
 * replace the list. Optional scalars use nullable fields with ShouldSerialize and Reset pairs,
 * while ContractId is plain and always written.
 */
namespace MarketData2;
[global::ProtoBuf.ProtoContract()]
public partial class RealTimeMarketData : global::ProtoBuf.IExtensible
{
  
  /// <summary>
  /// The list is created eagerly, so Quotes is never null, and an update with no quotes yields an
  /// empty list.
  /// </summary>
  private readonly global::System.Collections.Generic.List<MarketData2.Quote> _quotes = new global::System.Collections.Generic.List<MarketData2.Quote>();

  private readonly global::System.Collections.Generic.List<MarketData2.Quote> _corrections = new global::System.Collections.Generic.List<MarketData2.Quote>();

  private uint _contract_id;
  private long? _quotes_trade_date;
  private bool? _is_snapshot;
  private uint? _collapsing_level;
  private MarketData2.DetailedDOM _detailed_dom;

  private readonly global::System.Collections.Generic.List<MarketData2.MarketValues> _market_values = new global::System.Collections.Generic.List<MarketData2.MarketValues>();

  private readonly global::System.Collections.Generic.List<MarketData2.Rfq> _requests_for_quotations = new global::System.Collections.Generic.List<MarketData2.Rfq>();

  
  private MarketData2.MarketState _market_state;
  /// <summary>
  /// IsRequired = true on a non-nullable field leaves no unset state, so tag 1 is written even when
  /// the id is 0.
  /// </summary>
  [global::ProtoBuf.ProtoMember(1, Name = "contract_id", IsRequired = true)]
  public uint ContractId
  {
    get { return _contract_id; }
    set { _contract_id = value; }
  }
  [global::ProtoBuf.ProtoMember(2, Name = "quotes")]
  public global::System.Collections.Generic.List<Quote> Quotes
  {
    get { return _quotes; }
  }

  /// <summary>
  /// Tags need not follow declaration order: this is tag 18, declared before tags 7, 16 and 17.
  /// Only the numbers decide the wire layout, so they must not be renumbered. ZigZag keeps negative
  /// values compact.
  /// </summary>
  [global::ProtoBuf.ProtoMember(18, Name = "quotes_trade_date", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public long QuotesTradeDate
  {
    get { return _quotes_trade_date ?? default(long); }
    set { _quotes_trade_date = value; }
  }
  public bool ShouldSerializeQuotesTradeDate()
  {
    return _quotes_trade_date != null;
  }

  public void ResetQuotesTradeDate()
  {
    _quotes_trade_date = null;
  }

  [global::ProtoBuf.ProtoMember(7, Name = "corrections")]
  public global::System.Collections.Generic.List<Quote> Corrections
  {
    get { return _corrections; }
  }

  [global::ProtoBuf.ProtoMember(3, Name = "is_snapshot")]
  public bool IsSnapshot
  {
    get { return _is_snapshot ?? default(bool); }
    set { _is_snapshot = value; }
  }
  public bool ShouldSerializeIsSnapshot()
  {
    return _is_snapshot != null;
  }

  public void ResetIsSnapshot()
  {
    _is_snapshot = null;
  }

  [global::ProtoBuf.ProtoMember(4, Name = "collapsing_level")]
  public uint CollapsingLevel
  {
    get { return _collapsing_level ?? default(uint); }
    set { _collapsing_level = value; }
  }
  public bool ShouldSerializeCollapsingLevel()
  {
    return _collapsing_level != null;
  }

  public void ResetCollapsingLevel()
  {
    _collapsing_level = null;
  }

  [global::ProtoBuf.ProtoMember(5, Name = "market_values")]
  public global::System.Collections.Generic.List<MarketValues> MarketValues
  {
    get { return _market_values; }
  }

  [global::ProtoBuf.ProtoMember(16, Name = "detailed_dom", IsRequired = false)]
  public MarketData2.DetailedDOM DetailedDom
  {
    get { return _detailed_dom; }
    set { _detailed_dom = value; }
  }

  [global::ProtoBuf.ProtoMember(6, Name = "requests_for_quotation")]
  public global::System.Collections.Generic.List<MarketData2.Rfq> RequestsForQuotations
  {
    get { return _requests_for_quotations; }
  }

  [global::ProtoBuf.ProtoMember(17, Name = "market_state")]
  public MarketData2.MarketState MarketState
  {
    get { return _market_state; }
    set { _market_state = value; }
  }

  /// <summary>
  /// Keeps unknown tags from the stream, so a read followed by a rewrite does not drop them.
  /// </summary>
  private global::ProtoBuf.IExtension extensionObject;
  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
}
