/*
 * Reads the Bid, Ask and Last prices from a JSON ticker object. A null price is skipped and stays
 * 0 rather than failing the read.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Bittrex.Rest.V1_1.Model
{
    internal class TickerResult
    {
        [JsonProperty(PropertyName = "Bid", NullValueHandling = NullValueHandling.Ignore)]
        public decimal Bid { get; set; }

        [JsonProperty(PropertyName = "Ask", NullValueHandling = NullValueHandling.Ignore)]
        public decimal Ask { get; set; }

        [JsonProperty(PropertyName = "Last", NullValueHandling = NullValueHandling.Ignore)]
        public decimal Last { get; set; }
    }
}
