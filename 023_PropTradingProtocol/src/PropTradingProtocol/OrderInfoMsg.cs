using System.ComponentModel;

namespace PropTradingProtocol;

using System.Collections.Generic;
using System.ComponentModel;

using ProtoBuf;

/// <summary>
/// State of one order as the server reports it; a non-zero AvgPrice means it has fills. Quantity and FilledQuantity are signed like OrderInsertMsg.Quantity. Written from the connector's calls; the tag numbers are not known and are taken in the order the fields are used.
/// </summary>
[global::ProtoBuf.ProtoContract()]
public class OrderInfoMsg : global::ProtoBuf.IExtensible
{
  private global::ProtoBuf.IExtension __pbn__extensionData;

  [global::ProtoBuf.ProtoMember(1)]
  [global::System.ComponentModel.DefaultValue("")]
  public string FeedSymbol { get; set; } = "";

  [global::ProtoBuf.ProtoMember(2, DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public long AccNumber { get; set; }

  [global::ProtoBuf.ProtoMember(3, DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public long OrgServerId { get; set; }

  [global::ProtoBuf.ProtoMember(4, DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public int OrgClientId { get; set; }

  [global::ProtoBuf.ProtoMember(5)]
  public double Price { get; set; }

  [global::ProtoBuf.ProtoMember(6)]
  public double AvgPrice { get; set; }

  [global::ProtoBuf.ProtoMember(7, DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public int Quantity { get; set; }

  [global::ProtoBuf.ProtoMember(8, DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public int FilledQuantity { get; set; }

  [global::ProtoBuf.ProtoMember(9)]
  public OrderStatusEnum Status { get; set; }

  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
}
