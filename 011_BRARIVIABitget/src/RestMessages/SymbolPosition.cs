/*
 * Deserializes one position entry. Its amounts, prices and creation time stay as text for callers
 * to parse, and only Leverage is read as a number.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages;

/// <summary>
/// One position of the positions list; map it with ToWsPosition.
/// </summary>
public class SymbolPosition
{
    [JsonProperty("symbol")]
    public string Symbol { get; set; }

    [JsonProperty("marginCoin")]
    public string MarginCoin { get; set; }

    /// <summary>
    /// The hold side is text in the same form as the HoldSide constants.
    /// </summary>
    [JsonProperty("holdSide")]
    public string HoldSide { get; set; }

    [JsonProperty("holdMode")]
    public string HoldMode { get; set; }

    [JsonProperty("total")]
    public string Total { get; set; }

    [JsonProperty("available")]
    public string Available { get; set; }

    [JsonProperty("locked")]
    public string Locked { get; set; }

    [JsonProperty("averageOpenPrice")]
    public string AverageOpenPrice { get; set; }

    [JsonProperty("margin")]
    public string Margin { get; set; }

    [JsonProperty("achievedProfits")]
    public string AchievedProfits { get; set; }

    [JsonProperty("unrealizedPL")]
    public string UnrealizedPL { get; set; }

    [JsonProperty("keepMarginRate")]
    public string KeepMarginRate { get; set; }

    /// <summary>
    /// Leverage is read as an int, unlike the decimal leverage sent in BitgetChangeMarginRequest.
    /// </summary>
    [JsonProperty("leverage")]
    public int Leverage { get; set; }

    [JsonProperty("cTime")]
    public string Ctime { get; set; }
}
