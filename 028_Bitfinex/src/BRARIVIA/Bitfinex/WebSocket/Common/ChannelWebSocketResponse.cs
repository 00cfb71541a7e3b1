/*
 * Extends the response with the numeric channel id from JSON "chanId". DataWebSocketResponse
 * copies that id from the raw response.
 */
namespace BRARIVIA.Bitfinex.WebSocket.Common
{
    using Newtonsoft.Json;
    using SystemMessages;

    internal class ChannelWebSocketResponse : BaseWebSocketResponse
    {
        public ChannelWebSocketResponse(MessageChannelTypes channelType) : base(channelType)
        {
        }

        [JsonProperty(PropertyName = "chanId")]
        public int ChanId { get; set; }
    }
}
