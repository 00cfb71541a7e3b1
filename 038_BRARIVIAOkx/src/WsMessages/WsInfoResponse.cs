using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages;

/// <summary>
/// General WebSocket information message
/// </summary>
public class WsInfoResponse
{
    /// <summary>
    /// Operation name
    /// </summary>
    [JsonProperty("event")]
    public string Event { get; set; }
        
    /// <summary>
    /// Error code
    /// </summary>
    [JsonProperty("code")]
    public string Code { get; set; }
        
    /// <summary>
    /// Error or description message
    /// </summary>
    [JsonProperty("msg")]
    public string Message { get; set; }
}
