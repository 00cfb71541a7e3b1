/*
 * Order record tagged with the single-order snapshot channel type, adding an order status string.
 */
namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Orders;

internal class Snapshot : OrderResponseBase
{
	public Snapshot() : base(SystemMessages.MessageChannelTypes.OrdersSnapshotSingle)
	{
	}

	public string OrderStatus { get; set; }
}
