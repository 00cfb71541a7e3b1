/*
 * Protobuf-net request that pairs a required strategy definition with an optional account id; the
 * nullable backing field lets the serializer tell an unset id from zero.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Strategy2
{
	[ProtoContract]
	public class StrategyDefinitionRequest : IExtensible
	{
		private IExtension extensionObject;

		private StrategyDefinition2.StrategyDefinition strategyDefinition;

		private int? account_id;

		[ProtoMember(1, IsRequired = true, Name = "strategy_definition")]
		public StrategyDefinition2.StrategyDefinition StrategyDefinition
		{
			get
			{
				return this.strategyDefinition;
			}
			set
			{
				this.strategyDefinition = value;
			}
		}

		/// <summary>
		/// ZigZag encoding keeps negative ids short on the wire.
		/// </summary>
		[ProtoMember(2, Name = "account_id", DataFormat = DataFormat.ZigZag)]
		public int AccountId
		{
			get
			{
				return account_id.GetValueOrDefault();
			}
			set
			{
				account_id = value;
			}
		}

		/// <summary>
		/// Protobuf-net finds this by naming convention, so field 2 is written only after AccountId
		/// has been assigned, even if assigned 0.
		/// </summary>
		public bool ShouldSerializeAccountId()
		{
			return account_id.HasValue;
		}

		/// <summary>
		/// Clears the id, so the getter returns 0 and the field is omitted again.
		/// </summary>
		public void ResetAccountId()
		{
			account_id = null;
		}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}
	}
}
