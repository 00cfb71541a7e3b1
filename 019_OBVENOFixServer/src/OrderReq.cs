/*
 * Order request for one account, typed as HandlerType.RequestOrder.
 */
using OBVENO.DataFeedsCore;

namespace OBVENO.FixServer
{
	public class OrderReq : FixBaseRequest
	{
		public override EntityType EntityType => (EntityType)HandlerType.RequestOrder;

		public string Account { get; set; }
	}
}
