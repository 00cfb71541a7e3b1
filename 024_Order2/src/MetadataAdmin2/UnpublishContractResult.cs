/*
 * Defines an empty protobuf-net message: with no declared members, every incoming field lands in
 * the extension store.
 */
namespace MetadataAdmin2 {
  [global::ProtoBuf.ProtoContract()]
  public class UnpublishContractResult : global::ProtoBuf.IExtensible
  {
    
    private global::ProtoBuf.IExtension extensionObject;
	    
    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    {
      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
    }
  }
}
