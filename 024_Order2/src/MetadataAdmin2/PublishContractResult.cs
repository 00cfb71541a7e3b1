/*
 * Defines a protobuf-net message with an optional uint contract id at tag 1 and an optional symbol
 * id string at tag 2. Each has a nullable backing field, so an unset value is left off the wire,
 * and unknown tags are kept in an extension store.
 */
namespace MetadataAdmin2 {
  [global::ProtoBuf.ProtoContract()]
  public class PublishContractResult : global::ProtoBuf.IExtensible
  {
    
    private global::ProtoBuf.IExtension extensionObject;
    
    private uint? _ContractId;
    private string _SymbolId;

    [global::ProtoBuf.ProtoMember(1, Name=@"contract_id")]
    public uint ContractId
    {
      // Unset reads as 0, indistinguishable from an explicit 0 without ShouldSerializeContractId.
      get { return _ContractId ?? default(uint); }
      set { _ContractId = value; }
    }
    public bool ShouldSerializeContractId() { return _ContractId != null; }
    public void ResetContractId() { _ContractId = null; }

    [global::ProtoBuf.ProtoMember(2, Name=@"symbol_id")]
    [global::System.ComponentModel.DefaultValue("")]
    public string SymbolId
    {
      get { return _SymbolId ?? ""; }
      set { _SymbolId = value; }
    }
    public bool ShouldSerializeSymbolId() { return _SymbolId != null; }
    public void ResetSymbolId() { _SymbolId = null; }

    
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  }
}
