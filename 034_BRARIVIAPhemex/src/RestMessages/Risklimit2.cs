using Newtonsoft.Json;

namespace BRARIVIA.Phemex.RestMessages
{
    /// <summary>
    /// One version 2 risk limit tier. Rates are decimal strings between 0 and 1 with no scaled
    /// integer counterpart, unlike Risklimit, so callers parse them directly.
    /// </summary>
    public class Risklimit2
    {
        /// <summary>
        /// limit of risklimit entity. The value of this property should be a plain value, not implied by er value(for example.)
        /// </summary>
        [JsonProperty("limit")]
        public int Limit { get; set; }

        /// <summary>
        /// initial margin rate value which by definition is a positive percentage value of a position,
        /// IMR denoted as value between 0 and 1.
        /// </summary>
        [JsonProperty("initialMarginRr")]
        public string InitialMarginRr { get; set; }

        /// <summary>
        /// maintenance margin rate value which by definition is a positive percentage value of a position,
        /// MMR denoted as value between 0 and 1.
        /// </summary>
        [JsonProperty("maintenanceMarginRr")]
        public string MaintenanceMarginRr { get; set; }
    }
}
