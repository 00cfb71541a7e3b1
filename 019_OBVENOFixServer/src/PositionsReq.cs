/*
 * Positions request for one account, typed as HandlerType.RequestPositions.
 */
using OBVENO.DataFeedsCore;

namespace OBVENO.FixServer
{
	public class PositionsReq : FixBaseRequest
	{
		public override EntityType EntityType => (EntityType)HandlerType.RequestPositions;

		public string Account { get; set; }
	}
}
