using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes;

/// <summary>
/// Public push header; Uid, InstType and InstId stay null whenever the channel's message omits
/// them.
/// </summary>
public class Header
{
    /// <summary>
    /// The channel name.
    /// </summary>
    [JsonProperty("channel")]
    public string Channel { get; set; }
        
    /// <summary>
    /// The user ID.
    /// </summary>
    [JsonProperty("uid")]
    public string Uid { get; set; }

    /// <summary>
    /// The instrument type.
    /// </summary>
    [JsonProperty("instType")]
    public string InstType { get; set; }
    
    /// <summary>
    /// The instrument id.
    /// </summary>
    [JsonProperty("instId")]
    public string InstId { get; set; }
}
