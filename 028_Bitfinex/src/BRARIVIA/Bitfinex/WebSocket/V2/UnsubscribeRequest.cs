/*
 * Asks the server to stop a subscription, identified by its channel id.
 */
using BRARIVIA.Bitfinex.WebSocket.Common;

using Newtonsoft.Json;

namespace BRARIVIA.Bitfinex.WebSocket.V2;

internal class UnsubscribeRequest : BaseWebSocketRequest
{
    /// <summary>
    /// The base class receives the fixed event name "unsubscribe".
    /// </summary>
    public UnsubscribeRequest() : base("unsubscribe")
    {
    }

    /// <summary>
    /// An int is never null, so chanId is always written, even when it is 0.
    /// </summary>
    [JsonProperty(PropertyName = "chanId", NullValueHandling = NullValueHandling.Ignore)]
    public int ChannelId { get; set; }
}
