/*
 * Protobuf-net message for one fill on a strategy leg, carrying the leg order id, the leg
 * execution id and the filled quantity, all marked required, with unknown fields kept for round
 * trips.
 */
using ProtoBuf;

namespace Strategy2
{
	[ProtoContract]
	public class StrategyLegFill : IExtensible
	{
		private IExtension extensionObject;

		private string legOrderId;

		private string legExecutionId;

		private double qty;

		[ProtoMember(1, Name = "leg_order_id", IsRequired = true)]
		public string LegOrderId
		{
			get
			{
				return this.legOrderId;
			}
			set
			{
				this.legOrderId = value;
			}
		}

		[ProtoMember(2, Name = "leg_execution_id", IsRequired = true)]
		public string LegExecutionId
		{
			get
			{
				return this.legExecutionId;
			}
			set
			{
				this.legExecutionId = value;
			}
		}

		/// <summary>
		/// A double is written as a fixed 64-bit value, so fractional quantities are allowed.
		/// </summary>
		[ProtoMember(3, Name = "qty", IsRequired = true)]
		public double Qty
		{
			get
			{
				return this.qty;
			}
			set
			{
				this.qty = value;
			}
		}

		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
		}
	}
}
