using Newtonsoft.Json;

namespace BRARIVIA.Phemex.RestMessages
{
    /// <summary>
    /// Version 1 risk limit set for one symbol; each tier is a Risklimit entry.
    /// </summary>
    public class RiskLimitInfo
    {
        /// <summary>
        /// product name(contract) for which risklimit values are requested
        /// </summary>
        [JsonProperty("symbol")]
        public string Symbol { get; set; }
        
        /// <summary>
        /// Kept as the raw string sent by the exchange; it is not parsed here.
        /// </summary>
        [JsonProperty("steps")]
        public string Steps { get; set; }

        /// <summary>
        /// list of risk limit entries. See description below.
        /// </summary>
        [JsonProperty("riskLimits")]
        public Risklimit[] RiskLimits { get; set; }
    }
}
