/*
 * Holds one position as Newtonsoft.Json reads it, with each JsonProperty name mapping a snake_case
 * JSON key onto a property. Every value except the strings is nullable, so a key the message
 * leaves out reads as null, not as zero or false.
 */
namespace BRARIVIA.Bybit.Models;

using Newtonsoft.Json;

/// <summary>
/// One position of the account, from the position stream and the position queries.
/// </summary>
public class BybitPositionInfo
{
    [JsonProperty("symbol")]
    public string Symbol { get; set; }

    [JsonProperty("side")]
    public string Side { get; set; }

    [JsonProperty("size")]
    public decimal? Size { get; set; }

    [JsonProperty("position_status")]
    public string PositionStatus { get; set; }

    [JsonProperty("entry_price")]
    public decimal? EntryPrice { get; set; }

    [JsonProperty("leverage")]
    public decimal? Leverage { get; set; }

    /// <summary>
    /// Null means the key was absent or null, which stays distinct from false.
    /// </summary>
    [JsonProperty("is_isolated")]
    public bool? IsIsolated { get; set; }

    [JsonProperty("risk_id")]
    public int? RiskId { get; set; }

    [JsonProperty("position_value")]
    public decimal? PositionValue { get; set; }

    [JsonProperty("position_margin")]
    public decimal? PositionMargin { get; set; }

    [JsonProperty("liq_price")]
    public decimal? LiqPrice { get; set; }

    [JsonProperty("realised_pnl")]
    public decimal? RealisedPnl { get; set; }

    [JsonProperty("unrealised_pnl")]
    public decimal? UnrealisedPnl { get; set; }

    [JsonProperty("cum_commission")]
    public decimal? CumCommission { get; set; }

    /// <summary>
    /// Size 2, EntryPrice 100 and Leverage 10 print as "2@100 x10" between side and status, while a
    /// null Leverage leaves a bare "x".
    /// </summary>
    public override string ToString() => $"{Symbol} {Side} {Size}@{EntryPrice} x{Leverage} {PositionStatus}";
}
