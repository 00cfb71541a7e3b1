using Newtonsoft.Json;

namespace BRARIVIA.Whitebit.RestMessages;

/// <summary>
/// The futures markets with their funding.
/// </summary>
public class FuturesResponse
{
    [JsonProperty("success")]
    public bool Success { get; set; }

    [JsonProperty("message")]
    public string Message { get; set; }

    [JsonProperty("result")]
    public FuturesInfo[] Result { get; set; }
}

public class FuturesInfo
{
    [JsonProperty("ticker_id")]
    public string TickerId { get; set; }

    [JsonProperty("funding_rate")]
    public string FundingRate { get; set; }

    /// <summary>The time of the next funding, in Unix milliseconds.</summary>
    [JsonProperty("next_funding_rate_timestamp")]
    public string NextFundingRate { get; set; }
}

/// <summary>
/// The leverage each futures market allows.
/// </summary>
public class FuturesLeveragesResponse
{
    public Dictionary<string, decimal> Result { get; set; }
}

/// <summary>
/// The exchange's market list.
/// </summary>
public class MarketInfoResponse : List<MarketInfo>
{
}
