/*
 * Reports the outcome of a request as a result code plus a message, both required protobuf-net
 * fields. The nested enum defines the two codes and their wire values.
 */
namespace BRARIVIA.Core.Server.Auth
{
    using ProtoBuf;
    
    
    [global::System.Serializable()]
    [ProtoContractAttribute(Name="CqgDemoResponse")]
    public class CqgDemoResponse : IExtensible
    {
        
        /// <summary>
        /// Starts at 0, which is Success, so a response whose ResultCode is never set reports
        /// success.
        /// </summary>
        private CqgDemoResponse.CqgDemoResultCodes _ResultCode;
        
        private string _Message;
        
        private IExtension extensionObject;
        
        [ProtoMemberAttribute(1, IsRequired=true, Name="ResultCode", DataFormat=DataFormat.TwosComplement)]
        public CqgDemoResponse.CqgDemoResultCodes ResultCode
        {
            get
            {
                return this._ResultCode;
            }
            set
            {
                this._ResultCode = value;
            }
        }
        
        [ProtoMemberAttribute(2, IsRequired=true, Name="Message", DataFormat=DataFormat.Default)]
        public string Message
        {
            get
            {
                return this._Message;
            }
            set
            {
                this._Message = value;
            }
        }
        
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
        
        /// <summary>
        /// The ProtoEnum values fix the integers sent on the wire; renumbering Success or Failed
        /// changes how existing messages are read.
        /// </summary>
        [ProtoContractAttribute(Name="CqgDemoResultCodes")]
        public enum CqgDemoResultCodes
        {
            
            [ProtoEnum(Name="Success", Value=0)]
            Success = 0,
            
            [ProtoEnum(Name="Failed", Value=1)]
            Failed = 1,
        }
    }
}
