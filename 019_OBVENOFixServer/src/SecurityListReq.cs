/*
 * Securities request with an id and a security filter, typed as HandlerType.RequestSecurities.
 */
using OBVENO.DataFeedsCore;

namespace OBVENO.FixServer
{
	public class SecurityListReq : FixBaseRequest
	{
		public override EntityType EntityType => (EntityType)HandlerType.RequestSecurities;

		public string Id { get; set; }

		public SecurityFilter Filter { get; set; }
	}
}
