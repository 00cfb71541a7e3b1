/*
 * Holds a required string security id and a repeated list of contributor id strings.
 * MetadataAdminRequest carries it as its get_security_parameters field under tag 2.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace MetadataAdmin2
{
    [ProtoContract]
    public class GetSecurityParameters : IExtensible
    {
        private IExtension extensionObject;
        private string _SecurityId;
        private readonly List<string> _ContributorIds = new List<string>();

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
        /// The list starts empty and is filled in place. When it has no entries, field 2 is absent
        /// from the encoded message.
        /// </summary>
        [ProtoMember(2, Name = "contributor_ids")]
        public List<string> ContributorIds => this._ContributorIds;
    }
}
