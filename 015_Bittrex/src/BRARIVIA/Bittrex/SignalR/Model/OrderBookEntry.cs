/*
 * One price level in an order book: its entry type, rate and quantity, read from "TY", "R" and
 * "Q"; a JSON null leaves that property at its default.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bittrex.SignalR.Model;

internal class OrderBookEntry
{
    [JsonProperty(PropertyName = "TY", NullValueHandling = NullValueHandling.Ignore)]
    public OrderBookEntryTypes Type { get; set; }

    [JsonProperty(PropertyName = "R", NullValueHandling = NullValueHandling.Ignore)]
    public decimal Rate { get; set; }

    [JsonProperty(PropertyName = "Q", NullValueHandling = NullValueHandling.Ignore)]
    public decimal Quantity { get; set; }
}
