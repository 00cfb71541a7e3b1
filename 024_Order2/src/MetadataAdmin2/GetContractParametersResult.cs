/*
 * Holds, for one required uint contract id, a list of ContributorParameters, each pairing a
 * contributor id with its named values. MetadataAdminResult carries it as
 * get_contract_parameters_result under tag 8.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace MetadataAdmin2
{
    [ProtoContract]
    public class GetContractParametersResult : IExtensible
    {
        private IExtension extensionObject;
        private uint _ContractId;
        private readonly List<ContributorParameters> _ContributorParameters = new List<ContributorParameters>();

        IExtension IExtensible.GetExtensionObject(
          bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }

        [ProtoMember(1, Name = "contract_id", IsRequired = true)]
        public uint ContractId
        {
            get => this._ContractId;
            set => this._ContractId = value;
        }

        /// <summary>
        /// The property is getter-only and the list is initialized with the object, so it is empty
        /// rather than null when no entries were decoded.
        /// </summary>
        [ProtoMember(2, Name = "contributor_parameters")]
        public List<ContributorParameters> ContributorParameters => this._ContributorParameters;
    }
}
