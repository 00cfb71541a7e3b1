using System.ComponentModel;

namespace PropTradingProtocol;

using System.Collections.Generic;
using System.ComponentModel;

using ProtoBuf;

/// <summary>
/// Heartbeat, sent in ClientRequestMsg tag 2 and answered as ServerResponseMsg.Pong. Written from the connector's calls; the tag numbers are not known and are taken in the order the fields are used.
/// </summary>
[global::ProtoBuf.ProtoContract()]
public class PingMsg : global::ProtoBuf.IExtensible
{
  private global::ProtoBuf.IExtension __pbn__extensionData;

  [global::ProtoBuf.ProtoMember(1)]
  public bool Connected { get; set; }

  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
}
