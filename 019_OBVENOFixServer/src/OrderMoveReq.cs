/*
 * Order move request carrying the order together with a string id and a numeric external id.
 */
using OBVENO.DataFeedsCore;

namespace OBVENO.FixServer
{
	public class OrderMoveReq : FixBaseRequest
	{
		public override EntityType EntityType => (EntityType)HandlerType.OrderMove;

		public string OrderId { get; set; }

		public long OrderExtId { get; set; }

		public Order Order { get; set; }
	}
}
