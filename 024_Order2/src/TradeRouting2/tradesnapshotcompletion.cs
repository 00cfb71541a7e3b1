/*
 * A protobuf-net message with a required subscription id and an optional array of scope numbers.
 * The id is written every time, and the array is written only when it has elements. Unknown fields
 * are kept in extension data.
 */
namespace TradeRouting2 {
  [global::ProtoBuf.ProtoContract()]
  public class TradeSnapshotCompletion : global::ProtoBuf.IExtensible {
    private global::ProtoBuf.IExtension __pbn__extensionData;
    [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"subscription_id")]
    public uint SubscriptionId { get; set; }
    [global::ProtoBuf.ProtoMember(2, Name = @"subscription_scopes")]    
    public uint[] SubscriptionScopes { get; set; }
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
  }
}
