using BRARIVIA.Bitfinex.SystemMessages;

namespace BRARIVIA.Bitfinex.WebSocket.V2.AuthenticatedChannels.Orders
{
    /// <summary>
    /// The authenticated channel's notifications ("n"), such as the answer to an order request.
    /// </summary>
    internal class NotificationChannel : PrivateChannel<Notification, NotificationConverter>
    {
        public NotificationChannel() : base(MessageChannelTypes.OrderNotification, "n")
        {
        }
    }
}
