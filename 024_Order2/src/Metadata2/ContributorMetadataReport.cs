/*
 * Lists contributor entries as repeated field 1, with unknown fields kept in the extension buffer
 * for round trips.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

#pragma warning disable CA1002, CA1034, CA2227, CA1707, CA1819, CA1716, CA1720, CS1591
namespace Metadata2 {
	[global::ProtoBuf.ProtoContract()]
	public class ContributorMetadataReport : global::ProtoBuf.IExtensible
	{
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing) => global::ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
		private global::ProtoBuf.IExtension extensionObject;
		/// <summary>
		/// The list is created once and never replaced. With no setter, protobuf-net adds decoded
		/// entries into this instance, and an empty list writes nothing.
		/// </summary>
		private readonly global::System.Collections.Generic.List<ContributorMetadata> contributorMetadatas = new global::System.Collections.Generic.List<ContributorMetadata>();

        [global::ProtoBuf.ProtoMember(1, Name = "contributor_metadata")]
        public global::System.Collections.Generic.List<ContributorMetadata> ContributorMetadatas => this.contributorMetadatas;
    }
}
#pragma warning restore CA1002, CA1034, CA2227, CA1707, CA1819, CA1716, CA1720, CS1591
