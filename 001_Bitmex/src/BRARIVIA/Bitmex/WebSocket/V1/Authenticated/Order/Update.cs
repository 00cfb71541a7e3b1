using BRARIVIA.Bitmex.SystemMessages;
using BRARIVIA.Bitmex.WebSocket.Common;

namespace BRARIVIA.Bitmex.WebSocket.V1.Authenticated.Order;

/// <summary>
/// Message of the channel's table: how its rows change (partial, insert, update, delete) and the rows.
/// </summary>
internal class Update : BaseUpdate<OrderReport>
{
	public Update() : base(MessageChannelTypes.OrderUpdate)
	{
	}
}
