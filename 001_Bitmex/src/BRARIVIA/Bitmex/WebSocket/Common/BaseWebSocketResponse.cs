/*
 * Base for WebSocket replies to a request: the "success" flag and the "subscribe" topic; a reply
 * without "success" reads as false.
 */
using Newtonsoft.Json;

using BRARIVIA.Bitmex.SystemMessages;

namespace BRARIVIA.Bitmex.WebSocket.Common;

internal abstract class BaseWebSocketResponse : BaseResponse
{
    protected BaseWebSocketResponse(MessageChannelTypes channelType) : base(channelType) { }
    [JsonProperty("success", NullValueHandling = NullValueHandling.Ignore)]
    public bool IsSucceed { get; set; }

    [JsonProperty("subscribe", NullValueHandling = NullValueHandling.Ignore)]
    public string Subscribe { get; set; }
}
