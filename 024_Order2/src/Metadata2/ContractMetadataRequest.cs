/*
 * Asks for one contract's metadata by its unsigned id, which is written as field 1; unknown fields
 * are kept in the extension buffer.
 */
using System.Runtime.CompilerServices;
using ProtoBuf;
using ProtoBuf.Meta;

#pragma warning disable CA1050, CS0612, CS1591
namespace Metadata2 {
	[global::ProtoBuf.ProtoContract()]
	public class ContractMetadataRequest : global::ProtoBuf.IExtensible
	{
		private global::ProtoBuf.IExtension extensionObject;
		global::ProtoBuf.IExtension global::ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
			=> global::ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        private uint contractId;

        /// <summary>
        /// IsRequired makes the id be written even when it is 0, so a zero id still reaches the
        /// reader.
        /// </summary>
        [global::ProtoBuf.ProtoMember(1, IsRequired = true, Name = "contract_id")]
        public uint ContractId
        {
            get { return contractId; }
            set { contractId = value; }
        }
    }
}
#pragma warning restore CA1050, CS0612, CS1591
