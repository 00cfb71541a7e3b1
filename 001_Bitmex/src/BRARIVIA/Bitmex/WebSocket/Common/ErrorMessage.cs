/*
 * WebSocket error reply, always on the Error channel, with the numeric "status" and the "error"
 * text bound to Message.
 */
using Newtonsoft.Json;

using BRARIVIA.Bitmex.SystemMessages;

namespace BRARIVIA.Bitmex.WebSocket.Common;

internal partial class ErrorMessage : BaseResponse
{
    public ErrorMessage() : base(MessageChannelTypes.Error) { }
    [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
    public int Status { get; set; }

    [JsonProperty("error", NullValueHandling = NullValueHandling.Ignore)]
    public string Message { get; set; }
}
