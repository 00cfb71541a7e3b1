/*
 * Defines a protobuf-net message that pairs a required security id at tag 1 with a repeated list
 * of contributor parameters at tag 2; the list is readonly, so decoding appends to it.
 */
namespace MetadataAdmin2 {
	[global::ProtoBuf.ProtoContract()]
	public class SetSecurityParameters : global::ProtoBuf.IExtensible
	  {
	    
	    private global::ProtoBuf.IExtension extensionObject;
	    
	    private string _SecurityId;
	    private readonly global::System.Collections.Generic.List<global::MetadataAdmin2.ContributorParameters> _ContributorParameters = new global::System.Collections.Generic.List<global::MetadataAdmin2.ContributorParameters>();

	      [global::ProtoBuf.ProtoMember(1, Name=@"security_id", IsRequired = true)]
	      public string SecurityId
	      {
	        // Unlike the optional strings in the other messages, there is no "" fallback and no
	        // presence pair: an unset id reads as null.
	        get { return _SecurityId; }
		set { _SecurityId = value; }
	      }

	      [global::ProtoBuf.ProtoMember(2, Name=@"contributor_parameters")]
		public global::System.Collections.Generic.List<global::MetadataAdmin2.ContributorParameters> ContributorParameters
		{
		      get { return _ContributorParameters; }
	      }

	    global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
	    {
	      return global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
	    }
	  }
}
