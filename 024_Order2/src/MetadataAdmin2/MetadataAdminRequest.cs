/*
 * Wraps one admin operation in an envelope that has a required request id string. Each operation
 * is its own optional sub-message field, and protobuf-net writes only the ones that are non-null.
 * Nothing in this class limits how many are set at once, so code reading a request has to check
 * each property to see what was sent. MetadataAdminResult has the same request_id field and one
 * result field for each of these operations.
 */
using ProtoBuf;

namespace MetadataAdmin2
{
    [ProtoContract]
    public class MetadataAdminRequest : IExtensible
    {
        private IExtension extensionObject;
        private string _RequestId;
        private GetSecurityParameters _GetSecurityParameters;
        private SetSecurityParameters _SetSecurityParameters;
        private PublishContract _PublishContract;
        private UnpublishContract _UnpublishContract;
        private GetContractParameters _GetContractParameters;

        IExtension IExtensible.GetExtensionObject(
          bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }

        [ProtoMember(1, Name = "request_id", IsRequired = true)]
        public string RequestId
        {
            get => this._RequestId;
            set => this._RequestId = value;
        }

        [ProtoMember(2, Name = "get_security_parameters")]
        public GetSecurityParameters GetSecurityParameters
        {
            get => this._GetSecurityParameters;
            set => this._GetSecurityParameters = value;
        }

        [ProtoMember(3, Name = "set_security_parameters")]
        public SetSecurityParameters SetSecurityParameters
        {
            get => this._SetSecurityParameters;
            set => this._SetSecurityParameters = value;
        }

        /// <summary>
        /// The tags jump from 3 to 5. Tag numbers are each field's identity on the wire, so the
        /// existing ones must keep their values and a new field must take a number not already in
        /// use.
        /// </summary>
        [ProtoMember(5, Name = "publish_contract")]
        public PublishContract PublishContract
        {
            get => this._PublishContract;
            set => this._PublishContract = value;
        }

        [ProtoMember(6, Name = "unpublish_contract")]
        public UnpublishContract UnpublishContract
        {
            get => this._UnpublishContract;
            set => this._UnpublishContract = value;
        }

        [ProtoMember(7, Name = "get_contract_parameters")]
        public GetContractParameters GetContractParameters
        {
            get => this._GetContractParameters;
            set => this._GetContractParameters = value;
        }
    }
}
