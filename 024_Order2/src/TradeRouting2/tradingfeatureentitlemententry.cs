/*
 * Pairs an optional account id with an optional numeric entitlement as a protobuf-net message.
 * Each uses a nullable backing field, so an unset value is left off the wire while an explicit
 * zero is still written.
 */
namespace TradeRouting2 {
  [global::ProtoBuf.ProtoContract()]
  public class TradingFeatureEntitlementEntry : global::ProtoBuf.IExtensible {
    private global::ProtoBuf.IExtension __pbn__extensionData;
    private int? _account_id;
    /// <summary>
    /// ZigZag keeps negative ids compact; for example, -2 encodes as 3.
    /// </summary>
    [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = @"account_id", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
    public int AccountId {
      get { return _account_id ?? default(int); }
      set { _account_id = value; }
    }
    public bool ShouldSerializeAccountId() => _account_id != null;
    public void ResetAccountId() => _account_id = null;

    private uint? _entitlement;
    [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"entitlement")]
    public uint Entitlement {
      get { return _entitlement ?? default(uint); }
      set { _entitlement = value; }
    }
    public bool ShouldSerializeEntitlement() => _entitlement != null;
    public void ResetEntitlement() => _entitlement = null;

    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
      => global::ProtoBuf.Extensible.GetExtensionObject(ref __pbn__extensionData, createIfMissing);
  }
}
