/*
 * Carries an account list and an order list; both are get-only and filled in place during
 * deserialization.
 */
using System.Collections.Generic;

namespace PropTradingProtocol;

using System.Collections.Generic;


using ProtoBuf;

[global::ProtoBuf.ProtoContract()]
public class InfoRespMsg : global::ProtoBuf.IExtensible
{
  private global::ProtoBuf.IExtension __pbn__extensionData;
  /// <summary>
  /// The property names end in s, but the schema names given with Name are AccountList and
  /// OrderList; the wire uses field numbers 1 and 2.
  /// </summary>
  [global::ProtoBuf.ProtoMember(1, Name = @"AccountList")]
  public List<AccountHeaderMsg> AccountLists { get; } = new List<AccountHeaderMsg>();

  [global::ProtoBuf.ProtoMember(2, Name = @"OrderList")]
  public List<OrderInfoMsg> OrderLists { get; } = new List<OrderInfoMsg>();

  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
}
