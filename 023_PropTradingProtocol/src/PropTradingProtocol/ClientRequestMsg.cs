/*
 * Envelope for what a client sends: each nullable member carries one kind of request (login, ping,
 * info, contract, log, symbol lookup), and two lists carry daily P&L requests and orders. A null
 * member is not written, so a receiver sees only the parts that were set.
 */
using System.Collections.Generic;

namespace PropTradingProtocol;

using System.Collections.Generic;


using ProtoBuf;

[global::ProtoBuf.ProtoContract()]
public class ClientRequestMsg : global::ProtoBuf.IExtensible
{
  private global::ProtoBuf.IExtension __pbn__extensionData;

  [global::ProtoBuf.ProtoMember(1)]

  public LoginRequestMsg? LoginReq { get; set; }

  [global::ProtoBuf.ProtoMember(2)]

  public PingMsg? Ping { get; set; }

  [global::ProtoBuf.ProtoMember(3)]

  public InfoReqMsg? InfoReq { get; set; }

  [global::ProtoBuf.ProtoMember(4)]

  public ContractReqMsg? ContractReq { get; set; }

  /// <summary>
  /// Get-only list: protobuf-net appends decoded items to this existing instance, so callers add to
  /// it rather than replace it.
  /// </summary>
  [global::ProtoBuf.ProtoMember(5)]
  public List<DailyPlReqMsg> DailyPls { get; } = new List<DailyPlReqMsg>();

  /// <summary>
  /// Name sets only the schema field name to "Order"; the wire uses field number 6.
  /// </summary>
  [global::ProtoBuf.ProtoMember(6, Name = "Order")]
  public List<OrderMsg> Orders { get; } = new List<OrderMsg>();

  [global::ProtoBuf.ProtoMember(7)]

  public LogInfoMsg? LogMsg { get; set; }

  [global::ProtoBuf.ProtoMember(8)]

  public SymbolLookupReqMsg? SymbolLookup { get; set; }

  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
}
