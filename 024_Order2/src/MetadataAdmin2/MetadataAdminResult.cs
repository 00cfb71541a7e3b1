/*
 * Mirrors MetadataAdminRequest with a required request id, a required numeric result code,
 * optional details and one optional result sub-message per operation. The result fields are tagged
 * 4 to 8 in the same order as the request's operations. The code is stored as a plain uint, and
 * the nested ResultCode enum lists the known values, so callers convert between the two. Only
 * non-null sub-messages are written.
 */
using ProtoBuf;
using Shared1;

namespace MetadataAdmin2
{
    [ProtoContract]
    public class MetadataAdminResult : IExtensible
    {
        private IExtension extensionObject;
        private string _RequestId;
        private uint _result_code;
        private Text _Details;
        private GetSecurityParametersResult _GetSecurityParametersResult;
        private SetSecurityParametersResult _SetSecurityParametersResult;
        private PublishContractResult _PublishContractResult;
        private UnpublishContractResult _UnpublishContractResult;
        private GetContractParametersResult _GetContractParametersResult;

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

        /// <summary>
        /// No Name is given, so protobuf-net uses the member name, which is already result_code.
        /// The value is not typed as ResultCode: a stored 102 reads as
        /// ResultCodeRequestRateLimitViolation after (ResultCode)result_code, and a number outside
        /// the enum still casts without error.
        /// </summary>
        [ProtoMember(2, IsRequired = true)]
        public uint result_code
        {
            get => this._result_code;
            set => this._result_code = value;
        }

        [ProtoMember(3, Name = "details")]
        public Text Details
        {
            get => this._Details;
            set => this._Details = value;
        }

        [ProtoMember(4, Name = "get_security_parameters_result")]
        public GetSecurityParametersResult GetSecurityParametersResult
        {
            get => this._GetSecurityParametersResult;
            set => this._GetSecurityParametersResult = value;
        }

        [ProtoMember(5, Name = "set_security_parameters_result")]
        public SetSecurityParametersResult SetSecurityParametersResult
        {
            get => this._SetSecurityParametersResult;
            set => this._SetSecurityParametersResult = value;
        }

        [ProtoMember(6, Name = "publish_contract_result")]
        public PublishContractResult PublishContractResult
        {
            get => this._PublishContractResult;
            set => this._PublishContractResult = value;
        }

        [ProtoMember(7, Name = "unpublish_contract_result")]
        public UnpublishContractResult UnpublishContractResult
        {
            get => this._UnpublishContractResult;
            set => this._UnpublishContractResult = value;
        }

        [ProtoMember(8, Name = "get_contract_parameters_result")]
        public GetContractParametersResult GetContractParametersResult
        {
            get => this._GetContractParametersResult;
            set => this._GetContractParametersResult = value;
        }

        [ProtoContract]
        public enum ResultCode
        {
            [ProtoEnum(Name = "RESULT_CODE_SUCCESS")] ResultCodeSuccess = 0,
            [ProtoEnum(Name = "RESULT_CODE_FAILURE")] ResultCodeFailure = 101, // 0x00000065
            [ProtoEnum(Name = "RESULT_CODE_REQUEST_RATE_LIMIT_VIOLATION")] ResultCodeRequestRateLimitViolation = 102, // 0x00000066
            [ProtoEnum(Name = "RESULT_CODE_TIMEOUT")] ResultCodeTimeout = 103, // 0x00000067
        }
    }
}
