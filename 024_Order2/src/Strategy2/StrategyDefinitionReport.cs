/*
 * Protobuf-net message holding one required contract metadata field under tag 1.
 */
using ProtoBuf;

namespace Strategy2
{
	[ProtoContract]
	public class StrategyDefinitionReport : IExtensible
	{
		private IExtension extensionObject;

		private Metadata2.ContractMetadata contractMetadata;

		[ProtoMember(1, Name = "contract_metadata", IsRequired = true)]
		public Metadata2.ContractMetadata ContractMetadata
		{
			get
			{
				return this.contractMetadata;
			}
			set
			{
				this.contractMetadata = value;
			}
		}

		/// <summary>
		/// Gives protobuf-net the lazily created store where unknown fields read during
		/// deserialization are kept, so they survive re-serialization.
		/// </summary>
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
		}
	}
}
