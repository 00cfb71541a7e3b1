using Newtonsoft.Json;

namespace BRARIVIA.Phemex.WsMessages.Pushes
{

    /// <summary>
    /// Represents a collection of WebSocket orders categorized by their status.
    /// </summary>
    public class WsOrders
    {
        /// <summary>
        /// Gets or sets the array of closed orders.
        /// </summary>
        [JsonProperty("closed")]
        public SpotOrder[] Closed { get; set; }

        /// <summary>
        /// Gets or sets the array of filled trades.
        /// </summary>
        [JsonProperty("fills")]
        public SpotTrade[] Fills { get; set; }

        /// <summary>
        /// Gets or sets the array of open orders.
        /// </summary>
        [JsonProperty("open")]
        public SpotOrder[] Open { get; set; }
    }
}
