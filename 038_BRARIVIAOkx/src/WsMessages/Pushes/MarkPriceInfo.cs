using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes;

/// <summary>
/// https://www.okx.com/docs-v5/en/#websocket-api-public-channel-mark-price-channel
/// </summary>
public class MarkPriceInfo
{
    /// <summary>
    /// Instrument type.
    /// </summary>
    [JsonProperty("instType")]
    public string InstType { get; set; }
    
    /// <summary>
    /// Instrument ID.
    /// </summary>
    [JsonProperty("instId")]
    public string InstId { get; set; }
    
    /// <summary>
    /// Mark price.
    /// </summary>
    [JsonProperty("markPx")]
    public string MarkPx { get; set; }
    
    /// <summary>
    /// Mark price generation time.
    /// </summary>
    [JsonProperty("ts")]
    public string Time { get; set; }
}
