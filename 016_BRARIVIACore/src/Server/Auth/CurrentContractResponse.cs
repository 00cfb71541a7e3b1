/*
 * Pairs two required long ids, ContinuousId and CurrentId, as fields 1 and 2 of a protobuf-net
 * message. Both are always written, so a zero id is sent rather than omitted.
 */
namespace BRARIVIA.Core.Server.Auth
{
    using ProtoBuf;
    
    
    [global::System.Serializable()]
    [ProtoContract(Name="CurrentContractResponse")]
    public class CurrentContractResponse : IExtensible
    {
        
        /// <summary>
        /// Both ids use varint encoding under TwosComplement, where a negative value takes ten
        /// bytes.
        /// </summary>
        private long _ContinuousId;
        
        private long _CurrentId;
        
        private IExtension extensionObject;
        
        /// <summary>
        /// Id для контрактов
        /// </summary>
        [ProtoMember(1, IsRequired=true, Name="ContinuousId", DataFormat=DataFormat.TwosComplement)]
        public long ContinuousId
        {
            get
            {
                return this._ContinuousId;
            }
            set
            {
                this._ContinuousId = value;
            }
        }
        
        /// <summary>
        /// Id текущего контракта
        /// </summary>
        [ProtoMember(2, IsRequired=true, Name="CurrentId", DataFormat=DataFormat.TwosComplement)]
        public long CurrentId
        {
            get
            {
                return this._CurrentId;
            }
            set
            {
                this._CurrentId = value;
            }
        }
        
        /// <summary>
        /// Keeps fields this class does not define so they are written back out unchanged.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }
}
