/*
 * Carries a required long Timestamp and a required IsRequest flag as fields 1 and 2 of a
 * protobuf-net message. Both are always written, so a false flag or a zero timestamp is still
 * sent.
 */
namespace BRARIVIA.Core.Server.Auth
{
    using ProtoBuf;
    
    
    [global::System.Serializable()]
    [ProtoContractAttribute(Name="Heartbeat")]
    public class Heartbeat : IExtensible
    {
        
        private long _Timestamp;
        
        /// <summary>
        /// Defaults to false, so a newly constructed Heartbeat is not marked as a request until
        /// set.
        /// </summary>
        private bool _IsRequest;
        
        private IExtension extensionObject;
        
        [ProtoMemberAttribute(1, IsRequired=true, Name="Timestamp", DataFormat=DataFormat.TwosComplement)]
        public long Timestamp
        {
            get
            {
                return this._Timestamp;
            }
            set
            {
                this._Timestamp = value;
            }
        }
        
        [ProtoMemberAttribute(2, IsRequired=true, Name="IsRequest", DataFormat=DataFormat.Default)]
        public bool IsRequest
        {
            get
            {
                return this._IsRequest;
            }
            set
            {
                this._IsRequest = value;
            }
        }
        
        /// <summary>
        /// Keeps unknown fields so they are written back out.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }
}
