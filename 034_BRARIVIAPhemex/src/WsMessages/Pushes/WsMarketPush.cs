using Newtonsoft.Json;
using BRARIVIA.Phemex.ApiMessages.Pushes;

namespace BRARIVIA.Phemex.WsMessages.Pushes
{
    /// <summary>
    /// Represents a WebSocket push message containing market information.
    /// </summary>
    public class WsMarketPush : IConvertibleData
    {
        /// <summary>
        /// Gets or sets the 24-hour market information.
        /// </summary>
        [JsonProperty("index_market24h")]
        public IndexMarket24h Market24 { get; set; }

        /// <summary>
        /// Gets or sets the timestamp
        /// </summary>
        [JsonProperty("timestamp")]
        public long Timestamp { get; set; }
    }
}
