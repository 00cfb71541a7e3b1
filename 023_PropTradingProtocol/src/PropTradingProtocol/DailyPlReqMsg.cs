/*
 * Requests daily profit and loss for one contract on one account, tagged with a RequestId;
 * DailyPlRespMsg has a RequestId field too, and ClientRequestMsg.DailyPls carries any number of
 * these.
 */
namespace PropTradingProtocol;



using ProtoBuf;

[global::ProtoBuf.ProtoContract()]
public class DailyPlReqMsg : global::ProtoBuf.IExtensible
{
  private global::ProtoBuf.IExtension __pbn__extensionData;
  /// <summary>
  /// All three ids are ZigZag-encoded signed longs.
  /// </summary>
  [global::ProtoBuf.ProtoMember(1, DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public long ContractId { get; set; }

  [global::ProtoBuf.ProtoMember(2, DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public long AccNumber { get; set; }

  [global::ProtoBuf.ProtoMember(3, DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
  public long RequestId { get; set; }

  global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
}
