using BRARIVIA.Bitmex.SystemMessages;

namespace BRARIVIA.Bitmex.Rest.Models;

/// <summary>
/// Answer to placing an order: the order as the exchange took it.
/// </summary>
internal sealed class PostOrderResult : BaseRestResponse<OrderReport>
{
	public PostOrderResult() : base(MessageChannelTypes.PostOrderResult)
	{
	}
}
