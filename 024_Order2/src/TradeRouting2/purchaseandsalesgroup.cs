/*
 * Carries one group of matched trades, with its id and realized profit or loss, as a protobuf-net
 * message. Unknown fields read from the wire are kept in extension data so that they can be
 * written back out.
 */
using System.Collections.Generic;

namespace TradeRouting2 {
  [global::ProtoBuf.ProtoContract()]
  public class PurchaseAndSalesGroup : global::ProtoBuf.IExtensible {
    private global::ProtoBuf.IExtension __pbn__extensionData;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"id", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public int Id { get; set; }

    [global::ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"realized_profit_loss")]
    public double RealizedProfitLoss { get; set; }
    /// <summary>
    /// The list is get-only and created empty, so deserialization appends entries to it rather than
    /// replacing it. An empty list writes no field 3.
    /// </summary>
    private readonly List<MatchedTrade> _matchedTrades = new List<MatchedTrade>();

    [global::ProtoBuf.ProtoMember(3, Name = @"matched_trades")]
    public List<MatchedTrade> MatchedTrades => this._matchedTrades;

    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
  }
}
