/*
 * Defines a protobuf-net message that names one contract by an optional uint id and lists
 * contributor id strings under repeated tag 2, plus an extension store for unknown tags.
 */
namespace MetadataAdmin2 {
	[global::ProtoBuf.ProtoContract()]
	public class UnpublishContract : global::ProtoBuf.IExtensible
	  {
	    
	    private global::ProtoBuf.IExtension extensionObject;
	    
	    private uint? _ContractId;
	    private readonly global::System.Collections.Generic.List<string> _ContributorIds = new global::System.Collections.Generic.List<string>();

	      [global::ProtoBuf.ProtoMember(1, Name=@"contract_id")]
	      public uint ContractId
	      {
		// An unset id reads as 0, so check ShouldSerializeContractId before treating 0 as a value
		// that was sent.
		get { return _ContractId ?? default(uint); }
		set { _ContractId = value; }
	      }
	      public bool ShouldSerializeContractId() { return _ContractId != null; }
	      public void ResetContractId() { _ContractId = null; }

	      [global::ProtoBuf.ProtoMember(2, Name=@"contributor_ids")]
	      public global::System.Collections.Generic.List<string> ContributorIds
	      {
		get { return _ContributorIds; }
	      }

	    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
	    {
	      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
	    }
	  }
}
