/*
 * Request carrying an order, typed as HandlerType.OrderCancel.
 */
using OBVENO.DataFeedsCore;

namespace OBVENO.FixServer
{
	public class OrderCancelReq : FixBaseRequest
	{
		public override EntityType EntityType => (EntityType)HandlerType.OrderCancel;

		public Order Order { get; set; }
	}
}
