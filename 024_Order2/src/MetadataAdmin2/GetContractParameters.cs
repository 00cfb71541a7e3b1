/*
 * Holds a required uint contract id and a repeated list of contributor id strings.
 * MetadataAdminRequest carries it as its get_contract_parameters field under tag 7.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace MetadataAdmin2
{
    [ProtoContract]
    public class GetContractParameters : IExtensible
    {
        private IExtension extensionObject;
        private uint _ContractId;
        private readonly List<string> _ContributorIds = new List<string>();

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
        /// The list starts empty and is filled in place. When it has no entries, field 2 is absent
        /// from the encoded message.
        /// </summary>
        [ProtoMember(2, Name = "contributor_ids")]
        public List<string> ContributorIds => this._ContributorIds;
    }
}
