/*
 * Adds the JSON "event" field to a channel-typed response. Unlike the request side it is settable,
 * so deserialization or a derived constructor can fill it.
 */
namespace BRARIVIA.Bitfinex.WebSocket.Common
{
    using Newtonsoft.Json;
    using SystemMessages;

    internal abstract class BaseWebSocketResponse : BaseResponse
    {
        protected BaseWebSocketResponse(MessageChannelTypes channelType) : base(channelType)
        {
        }

        [JsonProperty(PropertyName = "event")]
        public string Event { get; set; }
    }
}
