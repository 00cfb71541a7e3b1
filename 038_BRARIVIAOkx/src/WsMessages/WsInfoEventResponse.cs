using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages;

/// <summary>
/// Responses to subscription, logon and unsubscription events 
/// </summary>
public class WsInfoEventResponse
{
    /// <summary>
    /// subscribe/unsubscribe/error
    /// </summary>
    [JsonProperty("event")]
    public string Event { get; set; }

    /// <summary>
    /// Identity subscription or account
    /// </summary>
    [JsonProperty("arg")]
    public WsInstrumentSubscription Arg { get; set; }
}
