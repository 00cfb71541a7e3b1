using BRARIVIA.Bitmex.SystemMessages;

namespace BRARIVIA.Bitmex.WebSocket.Common;

/// <summary>
/// Reply to a subscribe request of one table.
/// </summary>
internal sealed class SubscriptionResultMessage : BaseWebSocketResponse
{
	public SubscriptionResultMessage() : base(MessageChannelTypes.SubscriptionResult)
	{
	}
}
