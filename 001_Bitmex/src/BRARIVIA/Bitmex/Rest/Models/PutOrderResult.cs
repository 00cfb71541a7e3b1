using BRARIVIA.Bitmex.SystemMessages;

namespace BRARIVIA.Bitmex.Rest.Models;

/// <summary>
/// Answer to amending an order: the order as it is now.
/// </summary>
internal sealed class PutOrderResult : BaseRestResponse<OrderReport>
{
	public PutOrderResult() : base(MessageChannelTypes.PutOrderResult)
	{
	}
}
