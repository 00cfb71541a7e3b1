/*
 * Holds a Name and a Group string as fields 1 and 2 of a protobuf-net message. Both are required
 * and so written on every serialization.
 */
namespace BRARIVIA.Core.Server.Auth
{
    using ProtoBuf;
    
    
    [global::System.Serializable()]
    [ProtoContractAttribute(Name="HypothesisValue")]
    public class HypothesisValue : IExtensible
    {
        
        private string _Name;
        
        private string _Group;
        
        private IExtension extensionObject;
        
        [ProtoMemberAttribute(1, IsRequired=true, Name="Name", DataFormat=DataFormat.Default)]
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                this._Name = value;
            }
        }
        
        [ProtoMemberAttribute(2, IsRequired=true, Name="Group", DataFormat=DataFormat.Default)]
        public string Group
        {
            get
            {
                return this._Group;
            }
            set
            {
                this._Group = value;
            }
        }
        
        /// <summary>
        /// Returns the extension store for unknown fields, creating it only on request, so fields
        /// this class does not define are carried through a read and rewrite.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }
}
