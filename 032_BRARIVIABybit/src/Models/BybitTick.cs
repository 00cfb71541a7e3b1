/*
 * Models one trade print read from JSON. It formats the trade as one "Name : value" line per
 * field.
 */
namespace BRARIVIA.Bybit.Models;

using Newtonsoft.Json;
using System;

public class BybitTick
{
    /// <summary>
    /// Newtonsoft parses this into a DateTime. The trade_time_ms field below stays a raw long
    /// number.
    /// </summary>
    [JsonProperty(@"timestamp")]
    public DateTime Timestamp { get; set; }

    [JsonProperty(@"trade_time_ms")]
    public long TradeTimeMs { get; set; }

    [JsonProperty(@"symbol")]
    public string Symbol { get; set; }

    [JsonProperty(@"side")]
    public string Side { get; set; }

    [JsonProperty(@"size")]
    public decimal Size { get; set; }

    [JsonProperty(@"price")]
    public decimal Price { get; set; }

    [JsonProperty(@"tick_direction")]
    public string TickDirection { get; set; }

    [JsonProperty(@"trade_id")]
    public string TradeId { get; set; }

    [JsonProperty(@"cross_seq")]
    public long CrossSeq { get; set; }

    /// <inheritdoc/>
    public override string ToString()
    {
        // The labels are string literals inside the interpolation holes, so renaming a property
        // leaves its label unchanged. The last line has no trailing newline.
        return $"{"Timestamp"} : {Timestamp}\n" +
            $"{"TradeTimeMs"} : {TradeTimeMs}\n" +
            $"{"Symbol"} : {Symbol}\n" +
            $"{"Side"} : {Side}\n" +
            $"{"Size"} : {Size}\n" +
            $"{"Price"} : {Price}\n" +
            $"{"TickDirection"} : {TickDirection}\n" +
            $"{"TradeId"} : {TradeId}\n" +
            $"{"CrossSeq"} : {CrossSeq}";
    }
}
