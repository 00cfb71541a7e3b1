using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages;

/// <summary>
/// Base of the public instrument pushes, which share the arg and action fields.
/// </summary>
public class WsInstrumentResponse
{
    /// <summary>
    /// Identity of subscription
    /// </summary>
    [JsonProperty("arg")]
    public WsInstrumentSubscription Info { get; set; }

    /// <summary>
    /// Operation type
    /// </summary>    
    [JsonProperty("action")]
    public string Action { get; set; }
}
