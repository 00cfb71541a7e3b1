/*
 * Wraps a payload from an authenticated stream under the given event name. The channel id is
 * forced to 0, no symbol is kept and nothing is null-checked.
 */
namespace BRARIVIA.Bitfinex.WebSocket.Common
{
    using SystemMessages;

    internal class PrivateDataWebSocketResponse<T> : ChannelWebSocketResponse
    {
        private readonly T data;

        public PrivateDataWebSocketResponse(MessageChannelTypes channelType, string eventName, T date) : base(channelType)
        {
            this.data = date;
            this.ChanId = 0;
            this.Event = eventName;
        }

        public T Data => this.data;
    }
}
