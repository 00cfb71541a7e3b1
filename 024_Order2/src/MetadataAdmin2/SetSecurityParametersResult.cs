/*
 * Defines a protobuf-net message with the same tags and types as SetSecurityParameters: a required
 * security id at tag 1 and repeated contributor parameters at tag 2. Because the layouts match,
 * bytes encoded from one decode as the other.
 */
namespace MetadataAdmin2 {
	[global::ProtoBuf.ProtoContract()]
	public class SetSecurityParametersResult : global::ProtoBuf.IExtensible
	  {
	    
	    private global::ProtoBuf.IExtension extensionObject;
	    
	    private string _SecurityId;
	    /// <summary>
	    /// Getter-only list, so callers fill it with Add, and an empty list puts nothing on the
	    /// wire.
	    /// </summary>
	    private readonly global::System.Collections.Generic.List<global::MetadataAdmin2.ContributorParameters> _ContributorParameters = new global::System.Collections.Generic.List<global::MetadataAdmin2.ContributorParameters>();

	      [global::ProtoBuf.ProtoMember(1, Name=@"security_id", IsRequired = true)]
	      public string SecurityId
	      {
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
