using Newtonsoft.Json;

using BRARIVIA.Bitmex.SystemMessages;

namespace BRARIVIA.Bitmex.WebSocket.Common;

/// <summary>
/// Stream error reply. Status is 0 when "status" is absent.
/// </summary>
internal class ErrorMessage : BaseResponse
{
    [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
    public int Status { get; set; }

    [JsonProperty("error", NullValueHandling = NullValueHandling.Ignore)]
    public string Message { get; set; }
}
