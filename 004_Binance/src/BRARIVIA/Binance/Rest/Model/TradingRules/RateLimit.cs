/*
 * One rate-limit entry from the trading-rules response, read by Newtonsoft.Json.
 * StringEnumConverter matches both enum properties to the JSON strings by member name.
 */
using Newtonsoft.Json;
using BRARIVIA.Binance.Rest.Common;
using Newtonsoft.Json.Converters;

namespace BRARIVIA.Binance.Rest.Model.TradingRules
{
    internal class RateLimit
    {
        [JsonProperty("rateLimitType", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public RateLimitTypes RateLimitType { get; set; }

        [JsonProperty("interval", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public LimitIntervals Interval { get; set; }

        /// <summary>
        /// A JSON null is skipped rather than converted, so Limit stays 0.
        /// </summary>
        [JsonProperty("limit", NullValueHandling = NullValueHandling.Ignore)]
        public int Limit { get; set; }
    }
}
