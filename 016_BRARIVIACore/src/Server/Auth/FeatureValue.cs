/*
 * Wraps a single required string Id as field 1 of a protobuf-net message, so it is written on
 * every serialization. Fields this class does not define are kept in the extension object for
 * re-serialization.
 */
namespace BRARIVIA.Core.Server.Auth
{
    using ProtoBuf;
    
    
    [global::System.Serializable()]
    [ProtoContractAttribute(Name="FeatureValue")]
    public class FeatureValue : IExtensible
    {
        
        private string _Id;
        
        private IExtension extensionObject;
        
        [ProtoMemberAttribute(1, IsRequired=true, Name="Id", DataFormat=DataFormat.Default)]
        public string Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                this._Id = value;
            }
        }
        
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }
}
