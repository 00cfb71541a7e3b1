/*
 * Describes one contributor with an id, name, description and deleted flag, each optional on the
 * wire. Every field pairs a nullable backing value with a getter that substitutes a default. Each
 * also has ShouldSerialize and Reset methods, which protobuf-net calls to decide whether to write
 * the field and to clear it. Presence is therefore tracked apart from value: a field set to 0, ""
 * or false is still written, while one never set is skipped.
 */
using System.Runtime.CompilerServices;
using ProtoBuf;
using ProtoBuf.Meta;

#pragma warning disable CA1029, CA1050, CS1591
namespace Metadata2 {
	[global::ProtoBuf.ProtoContract()]
	public class ContributorMetadata : global::ProtoBuf.IExtensible
	{
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        private int? contributorId;

        /// <summary>
        /// ZigZag encoding keeps small negative ids short: -1 is written as 1, and 1 as 2.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = false, Name = "contributor_id", DataFormat = global::ProtoBuf.DataFormat.ZigZag)]
        public int ContributorId
        {
            get { return contributorId ?? default; }
            set { contributorId = value; }
        }

        public bool ShouldSerializeContributorId() => contributorId != null;
        public void ResetContributorId() => contributorId = null;

        private string name;

        [global::ProtoBuf.ProtoMember(2, IsRequired = false, Name = "name")]
        [global::System.ComponentModel.DefaultValue("")]
        public string Name
        {
            // Readers never see null here; only ShouldSerializeName tells an unset name from an
            // empty one.
            get { return name ?? string.Empty; }
            set { name = value; }
        }
        public bool ShouldSerializeName() => name != null;
        public void ResetName() => name = null;

        private string description;

        [global::ProtoBuf.ProtoMember(3, IsRequired = false, Name = "description")]
        [global::System.ComponentModel.DefaultValue("")]
        public string Description
        {
            get { return description ?? string.Empty; }
            set { description = value; }
        }
        public bool ShouldSerializeDescription() => description != null;
        public void ResetDescription() => description = null;

        private bool? deleted;

        [global::ProtoBuf.ProtoMember(4, IsRequired = false, Name = "deleted")]
        public bool Deleted
        {
            get { return deleted ?? default; }
            set { deleted = value; }
        }
        public bool ShouldSerializeDeleted() => deleted != null;
        public void ResetDeleted() => deleted = null;
    }
}
#pragma warning restore CA1029, CA1050, CS1591
