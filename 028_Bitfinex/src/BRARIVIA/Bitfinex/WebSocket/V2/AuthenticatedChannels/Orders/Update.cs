/*
 * Order record tagged with the order update channel type, adding status and hidden strings.
 */
namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Orders;

internal class Update : OrderResponseBase
{
	public Update() : base(SystemMessages.MessageChannelTypes.OrderUpdate)
	{
	}

	public string Status { get; set; }

	public string Hidden { get; set; }
}
