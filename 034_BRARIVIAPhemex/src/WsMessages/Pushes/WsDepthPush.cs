using Newtonsoft.Json;

namespace BRARIVIA.Phemex.WsMessages.Pushes
{
    /// <summary>
    /// Represents a WebSocket push message containing order book depth information.
    /// </summary>
    public class WsDepthPush : WsPushBase
    {
        /// <summary>
        /// Gets or sets the order book information.
        /// </summary>
        [JsonProperty("book")]
        public Book Book { get; set; }

        /// <summary>
        /// Gets or sets the order book information with pricing scaled by Ep scale.
        /// </summary>
        [JsonProperty("orderbook_P")]
        public BookP BookP { get; set; }

        /// <summary>
        /// Gets or sets the depth of the information.
        /// </summary>
        [JsonProperty("depth")]
        public int Depth { get; set; }

        /// <summary>
        /// Gets or sets the timestamp of the information.
        /// </summary>
        [JsonProperty("timestamp")]
        public long Timestamp { get; set; }
    }
}
