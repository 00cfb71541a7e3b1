using Newtonsoft.Json;

namespace BRARIVIA.Phemex.RestMessages
{
    /// <summary>
    /// One version 1 risk limit tier. Each margin value comes twice: as a decimal string and as a
    /// scaled integer (the Er field). Example from the field doc: an initial margin of 0.01 allows
    /// leverage of 1/0.01 = 100. Both forms come from the payload and nothing here checks that they
    /// agree.
    /// </summary>
    public class Risklimit
    {
        /// <summary>
        /// limit of risklimit entity. The value of this property should be a plain value, not implied by er value(for example.)
        /// </summary>
        [JsonProperty("limit")]
        public int Limit { get; set; }

        /// <summary>
        /// initial margin value which by definition is a positive percentage value of a position. IM denoted as value between 0 and 1.
        /// For Example: If IM equals to 0.01, that mean that leverage for a specific position of a specific size can by 1/IM = 1/0.01 = 100
        /// </summary>
        [JsonProperty("initialMargin")]
        public string InitialMargin { get; set; }

        /// <summary>
        /// represents EmValue  of the same field in initialMargin property
        /// </summary>
        [JsonProperty("initialMarginEr")]
        public int InitialMarginEr { get; set; }

        /// <summary>
        /// maintenance margin value which by definition is a positive percentage value of a position. MM denoted as value between 0 and 1.
        /// When current account value of bitcoin falls behind maintenance margin, then user's positions are at risk of being liquidated.
        /// </summary>
        [JsonProperty("maintenanceMargin")]
        public string MaintenanceMargin { get; set; }

        /// <summary>
        /// represents EmValue of the same field in maintenanceMargin property
        /// </summary>
        [JsonProperty("maintenanceMarginEr")]
        public int MaintenanceMarginEr { get; set; }
    }
}
