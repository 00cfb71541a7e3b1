/*
 * Matches the contract-keyed result in shape but keys on a required string security id instead of
 * a uint. MetadataAdminResult carries it under tag 4 as get_security_parameters_result.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace MetadataAdmin2
{
    [ProtoContract]
    public class GetSecurityParametersResult : IExtensible
    {
        private IExtension extensionObject;
        private string _SecurityId;
        private readonly List<ContributorParameters> _ContributorParameters = new List<ContributorParameters>();

        IExtension IExtensible.GetExtensionObject(
          bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }

        [ProtoMember(1, Name = "security_id", IsRequired = true)]
        public string SecurityId
        {
            get => this._SecurityId;
            set => this._SecurityId = value;
        }

        /// <summary>
        /// The property is getter-only and the list is initialized with the object, so it is empty
        /// rather than null when no entries were decoded.
        /// </summary>
        [ProtoMember(2, Name = "contributor_parameters")]
        public List<ContributorParameters> ContributorParameters => this._ContributorParameters;
    }
}
