/*
 * Order registration request carrying the order and an IsRisk flag, typed as OrderRegister.
 */
using OBVENO.DataFeedsCore;

namespace OBVENO.FixServer
{
	public class OrderRegisterReq : FixBaseRequest
	{
		public override EntityType EntityType => (EntityType)HandlerType.OrderRegister;

		public Order Order { get; set; }

		public bool IsRisk { get; set; }
	}
}
