/*
 * Carries three required strings, an email plus a first and last name, as fields 1 to 3 of a
 * protobuf-net message. All three are written whenever the object is serialized. Fields the class
 * does not define are kept in the extension object rather than dropped.
 */
namespace BRARIVIA.Core.Server.Auth
{
    using ProtoBuf;
    
    
    [global::System.Serializable()]
    [ProtoContractAttribute(Name="CqgDemoRequest")]
    public class CqgDemoRequest : IExtensible
    {
        
        private string _Email;
        
        private string _FirstName;
        
        private string _LastName;
        
        private IExtension extensionObject;
        
        [ProtoMemberAttribute(1, IsRequired=true, Name="Email", DataFormat=DataFormat.Default)]
        public string Email
        {
            get
            {
                return this._Email;
            }
            set
            {
                this._Email = value;
            }
        }
        
        [ProtoMemberAttribute(2, IsRequired=true, Name="FirstName", DataFormat=DataFormat.Default)]
        public string FirstName
        {
            get
            {
                return this._FirstName;
            }
            set
            {
                this._FirstName = value;
            }
        }
        
        [ProtoMemberAttribute(3, IsRequired=true, Name="LastName", DataFormat=DataFormat.Default)]
        public string LastName
        {
            get
            {
                return this._LastName;
            }
            set
            {
                this._LastName = value;
            }
        }
        
        /// <summary>
        /// Returns the stored extension, creating it only when createIfMissing is true, so unknown
        /// fields survive a read and rewrite.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }
}
