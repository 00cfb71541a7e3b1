using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes;

/// <summary>
/// Identifies a private balance push by its channel, currency and user ID; the amounts themselves
/// arrive in separate objects.
/// </summary>
public class BalanceHeader
{
    /// <summary>
    /// The channel name.
    /// </summary>
    [JsonProperty("channel")]
    public string Channel { get; set; }

    /// <summary>
    /// The currency associated with this balance update.
    /// </summary>
    [JsonProperty("ccy")]
    public string Ccy { get; set; }
    
    /// <summary>
    /// The user ID associated with this balance update.
    /// </summary>
    [JsonProperty("uid")]
    public string Uid { get; set; }
}
