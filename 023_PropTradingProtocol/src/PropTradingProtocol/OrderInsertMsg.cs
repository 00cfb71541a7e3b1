using System.ComponentModel;

namespace PropTradingProtocol;

using System.Collections.Generic;
using System.ComponentModel;

using ProtoBuf;

/// <summary>
/// A new order. Quantity is signed: positive buys, negative sells. For a stop limit order Price holds the trigger. Written from the connector's calls; the tag numbers are not known and are taken in the order the fields are used.
/// </summary>
[global::ProtoBuf.ProtoContract()]
public class OrderInsertMsg : global::ProtoBuf.IExtensible
{
  private global::ProtoBuf.IExtension __pbn__extensionData;

  [global::ProtoBuf.ProtoMember(1)]
  public double Price { get; set; }

  [global::ProtoBuf.ProtoMember(2, DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public long AccNumber { get; set; }

  [global::ProtoBuf.ProtoMember(3, DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public long ContractId { get; set; }

  [global::ProtoBuf.ProtoMember(4)]
  public OrderTypeEnum OrderType { get; set; }

  [global::ProtoBuf.ProtoMember(5, DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public int SeqClientId { get; set; }

  [global::ProtoBuf.ProtoMember(6)]
  public double LimitPrice { get; set; }

  [global::ProtoBuf.ProtoMember(7, DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public int Quantity { get; set; }

  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
}
