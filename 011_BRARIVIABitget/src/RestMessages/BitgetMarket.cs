using Newtonsoft.Json;

namespace BRARIVIA.Bitget.RestMessages;

/// <summary>
/// A contract of the exchange's market list: its symbol, the coins it can be margined in, its price and size places
/// and leverage limit. The connector keeps one per symbol and hangs it on the security as its parent.
/// </summary>
public class BitgetMarket
{
    [JsonProperty("symbol")]
    public string Symbol { get; set; }

    /// <summary>The symbol, as the securities are named.</summary>
    [JsonIgnore]
    public string Name => Symbol;

    [JsonProperty("symbolName")]
    public string DisplayName { get; set; }

    [JsonProperty("supportMarginCoins")]
    public string[] SupportMarginCoins { get; set; }

    [JsonProperty("pricePlace")]
    public int PricePlace { get; set; }

    [JsonProperty("volumePlace")]
    public int VolumePlace { get; set; }

    [JsonProperty("sizeMultiplier")]
    public decimal QuantityMultiplier { get; set; }

    [JsonProperty("lastPr")]
    public decimal ClosingPrice { get; set; }

    [JsonProperty("maxLever")]
    public decimal? MaxLeverage { get; set; }

    /// <summary>A copy of this market, for a symbol of its own.</summary>
    public new BitgetMarket MemberwiseClone() => (BitgetMarket)base.MemberwiseClone();
}
