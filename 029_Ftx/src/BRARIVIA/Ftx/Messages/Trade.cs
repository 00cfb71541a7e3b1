/*
 * Holds one trade record read by Newtonsoft.Json from lowercase keys. Price and size use decimal,
 * while side stays an unparsed string.
 */
using Newtonsoft.Json;
using System;

namespace BRARIVIA.Ftx.Messages;

public class Trade
{
    [JsonProperty("id")]
    public long Id { get; set; }

    [JsonProperty("price")]
    public decimal Price { get; set; }

    [JsonProperty("size")]
    public decimal Size { get; set; }

    [JsonProperty("side")]
    public string Side { get; set; }

    [JsonProperty("liquidation")]
    public bool Liquidation { get; set; }

    [JsonProperty("time")]
    public DateTime Time { get; set; }
}
