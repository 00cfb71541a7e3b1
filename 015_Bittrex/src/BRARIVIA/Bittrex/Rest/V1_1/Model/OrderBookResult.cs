/*
 * Holds an order book's buy and sell rows; its JSON keys are lowercase literals, so renaming the
 * properties leaves the keys unchanged.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bittrex.Rest.V1_1.Model
{
    internal class OrderBookResult
    {
        [JsonProperty(PropertyName = "buy", NullValueHandling = NullValueHandling.Ignore)]
        public OrderBookRow[] Buy { get; set; }

        [JsonProperty(PropertyName = "sell", NullValueHandling = NullValueHandling.Ignore)]
        public OrderBookRow[] Sell { get; set; }
    }
}
