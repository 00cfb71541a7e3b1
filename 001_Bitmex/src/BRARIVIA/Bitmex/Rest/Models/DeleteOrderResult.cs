using BRARIVIA.Bitmex.SystemMessages;

namespace BRARIVIA.Bitmex.Rest.Models;

/// <summary>
/// Answer to cancelling: the cancelled orders.
/// </summary>
internal sealed class DeleteOrderResult : BaseRestResponse<OrderReport[]>
{
	public DeleteOrderResult() : base(MessageChannelTypes.DeleteOrderResult)
	{
	}
}
