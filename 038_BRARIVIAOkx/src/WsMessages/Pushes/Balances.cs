using Newtonsoft.Json;

namespace BRARIVIA.Okx.WsMessages.Pushes;

/// <summary>
/// Account-wide totals of a balance push, with one BalanceInfo per currency in Details. Totals stay
/// strings, so callers parse them with invariant culture to avoid locale decimal separators.
/// Details is null if the array is missing and may be empty, so iterate defensively.
/// </summary>
public class Balances
{
    /// <summary>
    /// The latest balance update UNIX time.
    /// </summary>
    [JsonProperty("uTime")]
    public string Time { get; set; }
    
    /// <summary>
    /// Total equity in USD.
    /// </summary>
    [JsonProperty("totalEq")]
    public string TotalEq { get; set; }
    
    /// <summary>
    /// Isolated margin equity in USD.
    /// </summary>
    [JsonProperty("isoEq")]
    public string IsoEq { get; set; }
    
    /// <summary>
    /// Adjusted / Effective equity in USD.
    /// </summary>
    [JsonProperty("adjEq")]
    public string AdjEq { get; set; }

    /// <summary>
    /// Cross margin frozen for pending orders in USD
    /// </summary>
    [JsonProperty("ordFroz")]
    public string OrdFroz { get; set; }

    /// <summary>
    /// Applicable to Multi-currency margin and Portfolio margin.
    ///
    /// Initial margin requirement in USD, the unit is USD, such as 1.32 USD
    /// </summary>
    [JsonProperty("imr")]
    public string Imr { get; set; }

    /// <summary>
    /// Applicable to Multi-currency margin and Portfolio margin.
    ///
    /// Maintenance margin requirement in USD, the unit is USD, such as 1.32 USD.
    /// </summary>
    [JsonProperty("mmr")]
    public string Mmr { get; set; }

    /// <summary>
    /// Notional value of positions in USD.
    /// </summary>
    [JsonProperty("notionalUsd")]
    public string NotionalUsd { get; set; }

    /// <summary>
    /// Margin ratio in USD.
    /// </summary>
    [JsonProperty("mgnRatio")]
    public string MgnRatio { get; set; }

    /// <summary>
    /// Detailed asset information in all currencies.
    /// </summary>
    [JsonProperty("details")]
    public BalanceInfo[] Details { get; set; }
}
