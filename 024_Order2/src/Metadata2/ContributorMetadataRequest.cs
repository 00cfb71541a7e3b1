/*
 * Requests contributor metadata, optionally narrowed by a contributor group id sent as
 * ZigZag-encoded field 1.
 */
using System.Runtime.CompilerServices;
using ProtoBuf;
using ProtoBuf.Meta;

#pragma warning disable CA1050, CS0612, CS1591, CA2214
namespace Metadata2 {
	[global::ProtoBuf.ProtoContract()]
	public class ContributorMetadataRequest : global::ProtoBuf.IExtensible
	{
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        /// <summary>
        /// Nullable so that an unset group differs from group 0: the getter returns 0 either way,
        /// but ShouldSerializeContributorGroupId writes the field only once a value has been
        /// assigned, including 0.
        /// </summary>
        private int? contributorGroupId;

        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = "contributor_group_id", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        public int ContributorGroupId
        {
            get { return contributorGroupId ?? default; }
            set { contributorGroupId = value; }
        }

        public bool ShouldSerializeContributorGroupId() => contributorGroupId != null;
        public void ResetContributorGroupId() => contributorGroupId = null;
    }
}
#pragma warning restore CA1050, CS0612, CS1591, CA2214
