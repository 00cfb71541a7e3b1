using System.ComponentModel;

namespace PropTradingProtocol;

using System.Collections.Generic;
using System.ComponentModel;

using ProtoBuf;

/// <summary>
/// Cancels the order the server knows as OrgServerId. Written from the connector's calls; the tag numbers are not known and are taken in the order the fields are used.
/// </summary>
[global::ProtoBuf.ProtoContract()]
public class OrderRemoveMsg : global::ProtoBuf.IExtensible
{
  private global::ProtoBuf.IExtension __pbn__extensionData;

  [global::ProtoBuf.ProtoMember(1, DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public long AccNumber { get; set; }

  [global::ProtoBuf.ProtoMember(2, DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public long OrgServerId { get; set; }

  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
}
