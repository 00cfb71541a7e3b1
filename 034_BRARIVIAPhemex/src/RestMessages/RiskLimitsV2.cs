using Newtonsoft.Json;

namespace BRARIVIA.Phemex.RestMessages
{
    /// <summary>
    /// Version 2 risk limit set for one symbol; tiers use Risklimit2.
    /// </summary>
    public class RiskLimitsV2
    {
        /// <summary>
        /// product name(contact) for which riks limit values are requested.
        /// </summary>
        [JsonProperty("symbol")]
        public string Symbol { get; set; }

        /// <summary>
        /// Kept as the raw string sent by the exchange; it is not parsed here.
        /// </summary>
        [JsonProperty("steps")]
        public string Steps { get; set; }

        /// <summary>
        /// list of risk limit entries. See description of Risklimit2 below.
        /// </summary>
        [JsonProperty("riskLimits")]
        public Risklimit2[] RiskLimits { get; set; }
    }
}
