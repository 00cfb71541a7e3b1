/*
 * Top-level shape of the trading-rules response: the server clock fields plus arrays of RateLimit
 * and Symbol entries, each read through its own attributes.
 */
using Newtonsoft.Json;

namespace BRARIVIA.Binance.Rest.Model.TradingRules
{
    internal class TradingRules
    {
        [JsonProperty("timezone")]
        public string Timezone { get; set; }

        [JsonProperty("serverTime")]
        public long ServerTime { get; set; }

        [JsonProperty("rateLimits")]
        public RateLimit[] RateLimits { get; set; }

        [JsonProperty("symbols")]
        public Symbol[] Symbols { get; set; }
    }
}
