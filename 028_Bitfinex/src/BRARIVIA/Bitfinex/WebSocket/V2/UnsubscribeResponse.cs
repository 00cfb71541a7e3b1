/*
 * Holds the reply to an unsubscribe, tagged ChannelDisconnected, with its status text.
 */
using Newtonsoft.Json;

using BRARIVIA.Bitfinex.WebSocket.Common;

namespace BRARIVIA.Bitfinex.WebSocket.V2;

internal class UnsubscribeResponse : ChannelWebSocketResponse
{
    public UnsubscribeResponse() : base(SystemMessages.MessageChannelTypes.ChannelDisconnected)
    {
    }

    /// <summary>
    /// Status is null when the reply has no status field.
    /// </summary>
    [JsonProperty(PropertyName = "status", NullValueHandling = NullValueHandling.Ignore)]
    public string Status { get; set; }
}
