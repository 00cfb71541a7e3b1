/*
 * Pairs a required contributor id with a repeated list of NamedValue entries. It is the element
 * type of the contributor_parameters lists in both result messages.
 */
using ProtoBuf;
using Shared1;
using System.Collections.Generic;

namespace MetadataAdmin2
{
    [ProtoContract]
    public class ContributorParameters : IExtensible
    {
        private IExtension extensionObject;
        private string _ContributorId;
        private readonly List<NamedValue> _Parameters = new List<NamedValue>();

        IExtension IExtensible.GetExtensionObject(
          bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }

        [ProtoMember(1, Name = "contributor_id", IsRequired = true)]
        public string ContributorId
        {
            get => this._ContributorId;
            set => this._ContributorId = value;
        }

        /// <summary>
        /// The property is getter-only and the list is created with the object, so protobuf-net
        /// adds decoded items into it and callers fill it rather than assign it. An empty list
        /// writes no field 2.
        /// </summary>
        [ProtoMember(2, Name = "parameters")]
        public List<NamedValue> Parameters => this._Parameters;
    }
}
