using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes;

/// <summary>
/// https://www.okx.com/docs-v5/en/#websocket-api-public-channel-funding-rate
/// </summary>
public class FundingRateInfo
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
    /// Current funding rate.
    /// </summary>
    [JsonProperty("fundingRate")]
    public string FundingRate { get; set; }
    
    /// <summary>
    /// Funding time.
    /// </summary>
    [JsonProperty("fundingTime")]
    public string FundingTime { get; set; }
    
    /// <summary>
    /// Predicted funding rate.
    /// </summary>
    [JsonProperty("nextFundingRate")]
    public string NextFundingRate { get; set; }
    
    /// <summary>
    /// Predicted funding time. The funding rate corresponding to this time is the 'predicted funding rate', which will be settled at the second settlement.
    /// </summary>
    [JsonProperty("nextFundingTime")]
    public string NextFundingTime { get; set; }
}
