using System.ComponentModel;

namespace PropTradingProtocol;

using System.Collections.Generic;
using System.ComponentModel;

using ProtoBuf;

/// <summary>
/// One order action inside ClientRequestMsg tag 6: an insert or a removal. Written from the connector's calls; the tag numbers are not known and are taken in the order the fields are used.
/// </summary>
[global::ProtoBuf.ProtoContract()]
public class OrderMsg : global::ProtoBuf.IExtensible
{
  private global::ProtoBuf.IExtension __pbn__extensionData;

  [global::ProtoBuf.ProtoMember(1)]
  public OrderInsertMsg? OrderInsert { get; set; }

  [global::ProtoBuf.ProtoMember(2)]
  public OrderRemoveMsg? OrderRemove { get; set; }

  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
}
