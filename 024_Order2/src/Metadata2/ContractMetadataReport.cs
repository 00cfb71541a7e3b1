/*
 * Carries one ContractMetadata message as field 1, and keeps unrecognized fields in a lazily
 * created extension buffer so they survive a round trip.
 */
using System.Runtime.CompilerServices;
using ProtoBuf;
using ProtoBuf.Meta;

#pragma warning disable CA1050, CS0612, CS1591
namespace Metadata2{
	[global::ProtoBuf.ProtoContract()]
	public class ContractMetadataReport : global::ProtoBuf.IExtensible
	{
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        /// <summary>
        /// When this is left null, the field is not written, and the getter returns null rather
        /// than an empty object.
        /// </summary>
        private ContractMetadata contractMetadata;

        [global::ProtoBuf.ProtoMember(1, Name = "contract_metadata")]
        public ContractMetadata ContractMetadata
        {
            get { return contractMetadata; }
            set { contractMetadata = value; }
        }
    }
}
#pragma warning restore CA1050, CS0612, CS1591
