using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes;

/// <summary>
/// https://www.okx.com/docs-v5/en/#websocket-api-public-channel-order-book-channel
/// </summary>
public class DomInfo
{
    /// <summary>
    /// Order book asks [price, size, _, orders count]
    /// </summary>
    [JsonProperty("asks")]
    public string[][] Asks { get; set; }

    /// <summary>
    /// Order book bids [price, size, _, orders count]
    /// </summary>
    [JsonProperty("bids")]
    public string[][] Bids { get; set; }
    
    /// <summary>
    /// Order book generation time.
    /// </summary>
    [JsonProperty("ts")]
    public string Time { get; set; }

    /// <summary>
    /// Checksum value.
    /// </summary>
    [JsonProperty("checksum")]
    public int Checksum { get; set; }
}
