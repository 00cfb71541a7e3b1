/*
 * Best bid and ask for one symbol from a book-ticker event, read from single-letter keys where
 * case tells price from quantity: b/B for bids and a/A for asks.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace BRARIVIA.Binance.WebSocket.Model
{
    [DataContract]
    internal class BookTickerData
    {
        /// <summary>
        /// Unlike the other fields, UpdateId has no null handling, so a null u fails to convert to
        /// long.
        /// </summary>
        [DataMember(Order = 1)]
        [JsonProperty(PropertyName = "u")]
        public long UpdateId { get; set; }

        [DataMember(Order = 2)]
        [JsonProperty(PropertyName = "s", NullValueHandling = NullValueHandling.Ignore)]
        public string Symbol { get; set; }

        /// <summary>
        /// Prices and quantities are decimal, so exact values are kept. A JSON null here is skipped
        /// and leaves 0.
        /// </summary>
        [DataMember(Order = 3)]
        [JsonProperty(PropertyName = "b", NullValueHandling = NullValueHandling.Ignore)]
        public decimal BestBidPrice { get; set; }

        [DataMember(Order = 4)]
        [JsonProperty(PropertyName = "B", NullValueHandling = NullValueHandling.Ignore)]
        public decimal BestBidQuantity { get; set; }

        [DataMember(Order = 5)]
        [JsonProperty(PropertyName = "a", NullValueHandling = NullValueHandling.Ignore)]
        public decimal BestAskPrice { get; set; }

        [DataMember(Order = 6)]
        [JsonProperty(PropertyName = "A", NullValueHandling = NullValueHandling.Ignore)]
        public decimal BestAskQuantity { get; set; }
    }
}
