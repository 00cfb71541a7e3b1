using Newtonsoft.Json;
using BRARIVIA.Phemex.ApiMessages.Pushes;

namespace BRARIVIA.Phemex.WsMessages.Pushes
{
    /// <summary>
    /// Represents a push notification received from the server containing market 24-hour information.
    /// </summary>
    public class WsMarket24Push : IConvertibleData
    {
        /// <summary>
        /// Gets or sets the market 24-hour information.
        /// </summary>
        [JsonProperty("market24h")]
        public Market24h Market24h { get; set; }

        /// <summary>
        /// Gets or sets the timestamp.
        /// </summary>
        [JsonProperty("timestamp")]
        public long Timestamp { get; set; }
    }
}
