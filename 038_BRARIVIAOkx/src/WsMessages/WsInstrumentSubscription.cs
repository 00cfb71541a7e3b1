using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages;

/// <summary>
/// Identity of subscription
/// </summary>
public class WsInstrumentSubscription : IWsRequest
{
    /// <summary>
    /// Channel type
    /// </summary>
    [JsonProperty("channel")] public string Channel { get; set; }

    /// <summary>
    /// Instrument Id
    /// </summary>
    [JsonProperty("instId")] public string InstId { get; set; }
}
